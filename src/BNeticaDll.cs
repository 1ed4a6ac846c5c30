using System;
using System.Runtime.InteropServices;
using System.Text;

namespace BN_GIS
{
    /// <summary>
    /// Owns one Netica environment handle for the life of this object.
    /// </summary>
    public class BNeticaDll
    {
        public BNeticaDll()
        {
            StringBuilder license = new StringBuilder("<NETICA_LICENSE_KEY>");
            // The environment must exist before InitNetica2_bn, which takes its handle.
            _env=NewNeticaEnviron_ns(license,IntPtr.Zero,null);

            // 256 characters of room for Netica to write its status message.
            StringBuilder mesg = new StringBuilder(256);
            int status = InitNetica2_bn(_env, mesg);
            // A negative status means start-up failed; the message Netica wrote is raised as the
            // exception text.
            if (status < 0) throw new Exception(mesg.ToString());
        }
        ~BNeticaDll()
        {
            StringBuilder mesg = new StringBuilder(256);
            // Shuts Netica down when the object is finalized, on the finalizer thread, where a
            // failure is not raised: an exception there would end the whole process.
            CloseNetica_bn(_env, mesg);
        }

        [DllImport("Netica.dll")]
        public static extern IntPtr NewNeticaEnviron_ns([MarshalAs(UnmanagedType.LPStr)]StringBuilder lic, IntPtr env, string locn);
        [DllImport("Netica.dll")]
        public static extern int InitNetica2_bn(IntPtr env, [MarshalAs(UnmanagedType.LPStr)]StringBuilder mesg);

        [DllImport("Netica.dll")]
        public static extern int CloseNetica_bn(IntPtr env, [MarshalAs(UnmanagedType.LPStr)]StringBuilder mesg);


        /// <summary>
        /// Stays IntPtr.Zero until the constructor creates the environment.
        /// </summary>
        internal IntPtr _env = IntPtr.Zero;
    }
}
