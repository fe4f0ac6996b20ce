using System;
using System.Drawing;
using System.Windows.Forms;
using NntpApp.nntp;

namespace NntpApp.util
{
    /// <summary>
    /// Lazily creates an image from the resource data
    /// </summary>
    public class ImageObject
    {
        private String name;
        private String nameSpace;
        private bool createdImage;
        private Image image;

        public ImageObject(String name)
            : this(name, null)
        {
        }

        public ImageObject(String name, String nameSpace)
        {
            this.name = name;
            this.nameSpace = nameSpace;
        }

        public String Name
        {
            get { return name; }
        }

        public Image Image
        {
            get
            {
                if (!createdImage)
                {
                    lock (this)
                    {
                        // Checked again under the lock so a thread that waited there does not load
                        // the image a second time.
                        if (!createdImage)
                        {
                            try
                            {
                                image = ResourceDataWindows.CreateImage(ResourceData.Instance, name, nameSpace);
#if WXWIDGETS
                                if (image != null)
                                {
                                    image.fileName = name;
                                }
#endif
                            }
                            catch (Exception ex)
                            {
                                AppLog.Log(Name, ex);
                            }
                            // Set even when loading threw or returned null, so a failed image is
                            // tried only once and later reads return null.
                            createdImage = true;
                        }
                    }
                }

                return image;
            }
        }

        public static implicit operator Image(ImageObject obj)
        {
            // A null ImageObject converts to a null Image instead of throwing.
            return obj == null ? null : obj.Image;
        }
    }
}
