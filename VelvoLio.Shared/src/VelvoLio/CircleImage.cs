/*
 * Defines a subclass of Xamarin.Forms.Image that adds no members or behavior.
 */
namespace VelvoLio
{
    public class CircleImage : Xamarin.Forms.Image
    {
        public CircleImage()
        {
        }
    }
}
