/*
 * Looks up devices in a list of network address entries. Three methods each scan for the first
 * entry of one device kind (sonde, wiper or adapter), return whether one was found, and hand back
 * its address through an out parameter. GetDevice instead finds an entry by its address. When
 * several entries match, the earliest in list order wins, and a null list throws
 * ArgumentNullException before any search.
 */
using VelvoLio.Models.Domain.Common;
using VelvoLio.Models.ResponseModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelvoLio.Common
{
    public static class AddressUtil
    {
        public static bool IsSondeAvailableInExoNetwork(IList<AddressDataParamListModel> exoNetwork, out byte[] sondeAddress)
        {
            // The out address starts as null, so a false return always comes with a null address.
            sondeAddress = null;
            bool result = false;

            if (exoNetwork == null)
            {
                throw new ArgumentNullException();
            }

            // Matching goes through IsSonde, so any of the four sonde variants counts, whichever
            // comes first in the list.
            var sonde = exoNetwork.FirstOrDefault(a => IsSonde(a.GetHardwareType()));


            if (sonde != null)
            {
                result = true;
                sondeAddress = sonde.Address;
            }

            return result;
        }

        public static bool IsSonde(HardwareType hardwareType)
        {
            // Only these four hardware types count as a sonde; the wiper, the adapter and every
            // other type return false.
            return hardwareType == HardwareType.DG_Ex_Sonde_S1
            || hardwareType == HardwareType.DG_Ex_Sonde_S2
            || hardwareType == HardwareType.DG_Ex_Sonde_D1
            || hardwareType == HardwareType.DG_Ex_Sonde_D2;
        }

        public static bool IsWiperAvailableInExoNetwork(IList<AddressDataParamListModel> exoNetwork, out byte[] wiperAddress)
        {
            wiperAddress = null;
            bool result = false;

            if (exoNetwork == null)
            {
                throw new ArgumentNullException();
            }

            //HARDWARETYPE_TypeDef.DG_Ex_Wiper = 24
            var wiper = exoNetwork.FirstOrDefault(a => a.GetHardwareType() == HardwareType.DG_Ex_Wiper);
            // With no wiper entry, result stays false and wiperAddress keeps its initial null.
            if (wiper != null)
            {
                result = true;
                wiperAddress = wiper.Address;
            }

            return result;
        }

        public static bool IsAdapterInExoNetwork(IList<AddressDataParamListModel> exoNetwork, out byte[] adapterAddress)
        {
            adapterAddress = null;
            var result = false;

            if (exoNetwork == null)
            {
                throw new ArgumentNullException();
            }

            //HARDWARETYPE_TypeDef.DG_Ex_Adapter = 34
            var adapter = exoNetwork.FirstOrDefault(a => a.GetHardwareType() == HardwareType.DG_Ex_Adapter);
            if (adapter != null)
            {
                result = true;
                adapterAddress = adapter.Address;
            }

            return result;
        }

        public static AddressDataParamListModel GetDevice(List<AddressDataParamListModel> exoNetwork, byte[] deviceAddress)
        {
            if (exoNetwork == null)
            {
                throw new ArgumentNullException();
            }

            // Returns null when no entry's address matches deviceAddress.
            return exoNetwork.FirstOrDefault(a => a.Address.IsEqual(deviceAddress));
        }
    }
}
