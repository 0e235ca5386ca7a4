using VelvoLio.Common;
using VelvoLio.Controller;
using VelvoLio.Handlers;
using VelvoLio.Models;
using Xamarin.Forms;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace VelvoLio.Controllers.Functionality
{
    /// <summary>
    /// Runs the wiper sequence one step per timer tick: read the wiping interval, send the start
    /// command, then read the status. A step is resent on each tick until its response arrives.
    /// </summary>
    public class WiperController
    {
        #region variable Declarations
        private event EventHandler wiperImageChangeEvent;
        private event EventHandler wiperIntervalControllerEvent;
        private event EventHandler startWiperControllerEvent;
        private event EventHandler wiperStatusControllerEvent;        
        byte[] sondeAddress = null;
        private static WiperController instance = null;
        private int? wipingInterval = null;
        private char? wiperStatus = null;
        private bool isWiperCommandPassed;

        /// <summary>
        /// The to cancle the timer of :wiper started
        /// </summary>
        CancellationTokenSource cancellation;
        #endregion

        #region properties
        public static WiperController Instance
        {
            get
            { 
                if (instance == null)
                {
                    instance = new WiperController();
                }
                return instance;
            }

        }
        #endregion

        #region Constructor
        public WiperController()
        {
            wiperIntervalControllerEvent += WiperController_wiperIntervalControllerEvent;
            wiperStatusControllerEvent += WiperController_wiperStatusControllerEvent;
            startWiperControllerEvent += WiperController_startWiperControllerEvent;
        }
        #endregion

        #region Events

        /// <summary>
        /// Wiper Interval Controller Event  :
        /// This event changing the icon of start wiper into stop wiper
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WiperController_wiperIntervalControllerEvent(object sender, EventArgs e)
        {
            GenericDataModel responseModel = (GenericDataModel)e;
            if (responseModel.Response != null && responseModel.Response != null)
            {
                // A non-null interval moves the sequence on to the start command. The caller's
                // handler is then told, so it can switch the wiper image.
                wipingInterval = (int)responseModel.Response;//Responding with settings value
                wiperImageChangeEvent?.Invoke(sender, e);
            }

        }

        /// <summary>
        /// Start Wiper Command Controller Event.
        /// This event invoke from the method of startWiper
        /// By the response of send request method it will checked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WiperController_startWiperControllerEvent(object sender, EventArgs e)
        {
            // Any non-null response counts as a passed start command.
            if (((GenericDataModel)e).Response != null)
            {
                isWiperCommandPassed = true;
            }
        }

        /// <summary>
        /// Wiper Status Controller Event 
        /// This event changing wiperstatus when the function named GetWiperStatus invoke
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WiperController_wiperStatusControllerEvent(object sender, EventArgs e)
        {
            GenericDataModel responseModel = (GenericDataModel)e;
            if (responseModel.Response != null)
            {
                // Setting cancellation here makes the next StartWiping tick stop the timer. The
                // destination address is reset to 0 afterwards, and the caller is told the status.
                wiperStatus = (char)responseModel.Response;
                cancellation = new CancellationTokenSource();//Initalizing for cancelling  this can be cancelled by timer
                AddressHandler.Instance.SetDestinationAddress(0);
                wiperImageChangeEvent?.Invoke(sender, e);

            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// This function invoked for get the status of wiper
        /// </summary>
        public void GetWiperStatus()
        {
            // This is sent with no sonde address. It shares the status handler, so its response
            // also ends a running sequence.
            CommunicationController.Instance.CreateAndSendRequest<byte>(200, new int[] {0, 38 }, new List<byte> { }, 
                wiperStatusControllerEvent, null);
        }

        /// <summary>
        /// This function invoked for trigger StartWiping function 
        /// </summary>
        /// <param name="wiperStatusEvent">wiperStatusEvent</param>
        /// <param name="sondeAddress">sondeAddress</param>
        public void StartWiper(EventHandler wiperStatusEvent, byte[] sondeAddress)
        {
            // Reset so that each call restarts from the first step. A null cancellation is what
            // keeps the timer running.
            this.sondeAddress = sondeAddress;
            this.wiperImageChangeEvent = wiperStatusEvent;
            cancellation = null;
            isWiperCommandPassed = false;
            wiperStatus = null;
            wipingInterval = null;
            //If the device is Hydrocat then it wont have sensor modules.
            //So here it sends address of 41 as HydroCat has no sensor.
            if (Utility.Instance.CurrentDeviceType == DeviceType.HydroCat)
            {
                AddressHandler.Instance.SetDestinationAddress(41, LiveDataController.Instance.DeviceTypeCodeList);
            }
            // Device.StartTimer calls back on the UI thread. StartWiping returns true to keep the
            // timer ticking.
            Device.StartTimer(TimeSpan.FromMilliseconds(1000), StartWiping);


            LiveDataController.Instance.IsBusy = true;
        }

        /// <summary>
        /// Private Method StartWiping has invoked
        /// </summary>
        /// <returns></returns>
        private bool StartWiping()
        {
            // Cancellation is only created by the status response, so it marks the end of the
            // sequence. Swap in a fresh source, cancel the old one and return false to stop the
            // timer.
            if (cancellation != null)
            {
                Interlocked.Exchange(ref cancellation, new CancellationTokenSource()).Cancel();
                return false;
            }
            else
            {
                // Requests are sent off the UI thread. A tick can fire while an earlier request is
                // still waiting, so the same step may be sent more than once.
                Task.Run(() =>
                {

                    // The step order is fixed by which state is still unset: interval first, then
                    // the start command, then status.
                    if (wipingInterval == null)
                    {

                        CommunicationController.Instance.CreateAndSendRequest<byte>(235, new int[] {0, 1 }, new List<byte> { }, wiperIntervalControllerEvent, sondeAddress);
                    }
                    else if (!isWiperCommandPassed)
                    {
                        CommunicationController.Instance.CreateAndSendRequest<byte>(201, new int[] { 0, 1 }, new List<byte> { }, startWiperControllerEvent, sondeAddress);
                    }
                    else if (wiperStatus == null)
                    {
                        CommunicationController.Instance.CreateAndSendRequest<byte>(255, new int[] {0, 38 }, new List<byte> { }, wiperStatusControllerEvent, sondeAddress);
                    }
                });

                return true;
            }
        }

        #endregion

    }

}
