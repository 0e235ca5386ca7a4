// Stand-in for the Java types of Mono.Android that the app uses: Java.Lang.Object (base of Android objects),
// Java.Util.UUID, Java.IO.File and Java.IO.IOException.
using System;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }
}

namespace Java.Util
{
    public sealed class UUID : Java.Lang.Object
    {
        private readonly Guid value;

        private UUID(Guid value)
        {
            this.value = value;
        }

        public static UUID FromString(string name)
        {
            return new UUID(Guid.Parse(name));
        }

        public override string ToString()
        {
            return value.ToString();
        }
    }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path)
        {
            AbsolutePath = System.IO.Path.GetFullPath(path);
        }

        public string AbsolutePath { get; }

        public override string ToString()
        {
            return AbsolutePath;
        }
    }

    public class IOException : System.Exception
    {
        public IOException(string message) : base(message)
        {
        }
    }
}
