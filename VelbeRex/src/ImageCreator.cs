using System;
using System.Drawing.Imaging;
using System.Reflection;

namespace VelbeRex
{
    public class BACImg
    {
        /// <summary>
        /// Opaque object from the native wrapper assembly; every member here is reached by name
        /// through reflection, so a renamed method there fails only at run time with
        /// MissingMethodException.
        /// </summary>
        private System.Object mWrapper;

        /// <summary>
        /// Protected so that only derived types such as BACImgCreator can wrap a native image
        /// object.
        /// </summary>
        protected BACImg(System.Object inWrapper)
        {
            this.mWrapper = inWrapper;
        }

        // Set a path of the image like "objectId123.png".
        public void SetImagePath(string inPath)
        {
            mWrapper.GetType().InvokeMember("SetImagePath",
                       BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance,
                       null,
                       mWrapper,
                       new object[] { inPath });
        }

        // Get the image path, example : "objectId123.png"
        public string GetImagePath()
        {
            return mWrapper.GetType().InvokeMember("GetImagePath",
                       BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance,
                       null,
                       mWrapper,
                       null) as string;
        }

        // Get the image data in base 64 format.
        // If the image has been stored in a file (use SetImagePath), this method load the image file and encode it.
        // Return null if no data has been assigned (use SetImagePath or SetImageBase64Data).
        public string GetImageBase64Data()
        {
            // The "as string" cast turns a null or non-string result into null rather than
            // throwing.
            return mWrapper.GetType().InvokeMember("GetImageBase64Data",
                BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance,
                null,
                mWrapper,
                null) as string;
        }

        // Set a serialized image (base64 format) in the DOM.
        public void SetImageBase64Data(string inData)
        {
            mWrapper.GetType().InvokeMember("SetImageBase64Data",
                BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance,
                null,
                mWrapper,
                new object[] { inData });
        }
    }

    /// <summary>
    /// Internal subclass that exposes the protected constructor inside this assembly, so callers
    /// outside get images but cannot build them.
    /// </summary>
    internal class BACImgCreator : BACImg
    {
        public BACImgCreator(System.Object inWrapper) : base(inWrapper) 
        {}
    }
}
