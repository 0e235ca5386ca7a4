/*
 * Sonde deployment states 0 to 4; the other names are aliases, so Started and Deploying equal
 * Deployed, and Stopped equals Idle.
 */
namespace VelvoLio.Common
{
	public enum SondeDeploymentStatus
    {
       Unknown = 0,
       Deployed = 1,
       Idle = 2,
       PreDeployed = 3,
       DeepIdle = 4,
       Started = Deployed,
       Deploying = Deployed,
       StillDeploying = Deployed,
       IDLE = Idle,
       Undeployed = Idle,
       NotDeployed = Idle,
       NotDeploying = Idle,
       Stopped = Idle
    }
}
