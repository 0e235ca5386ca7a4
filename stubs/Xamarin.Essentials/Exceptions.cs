// Stand-in for Xamarin.Essentials' exceptions that the app catches.
using System;

namespace Xamarin.Essentials
{
    public class FeatureNotSupportedException : Exception
    {
    }

    public class FeatureNotEnabledException : Exception
    {
        public FeatureNotEnabledException(string message)
            : base(message)
        {
        }
    }

    public class PermissionException : Exception
    {
    }
}
