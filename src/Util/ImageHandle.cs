/*
 * Loads the status and group icons from an image folder beside the executable for use in the buddy
 * list. The constructor fills StatusImage with four status bitmaps and builds FriendTreeImageList
 * from those four followed by two group icons, so indices 0 to 3 are statuses and 4 and 5 are
 * groups. GetStatusImage and GetStatusImageIndex map a status letter to the same slot, one
 * returning a bitmap and the other a list index.
 */
using System.Windows.Forms;
using System.IO;
using System.Reflection;
using System.Drawing;

namespace MateOn.Util
{
    public class ImageHandle
    {
        private const string IMAGE_PATH = "image";

        private MainForm main;
        public Bitmap[] StatusImage;

        public ImageList FriendTreeImageList;

        public ImageHandle(MainForm main)
        {
            this.main = main;

            StatusImage = new Bitmap[4];
            StatusImage[0] = GetImage("bi.png");
            StatusImage[1] = GetImage("bi2.png");
            StatusImage[2] = GetImage("bi3.png");
            StatusImage[3] = GetImage("bi4.png");

            FriendTreeImageList = new ImageList();
            FriendTreeImageList.Images.Add(StatusImage[0]);
            FriendTreeImageList.Images.Add(StatusImage[1]);
            FriendTreeImageList.Images.Add(StatusImage[2]);
            FriendTreeImageList.Images.Add(StatusImage[3]);
            FriendTreeImageList.Images.Add(GetImage("buddyview_group_btn.png"));
            FriendTreeImageList.Images.Add(GetImage("buddyview_group_btn2.png"));
        }

        /// <summary>
        /// 'O' gives slot 0, 'A' or 'M' slot 2, 'X' slot 3, and any other letter slot 1.
        /// GetStatusImageIndex below has to keep the same mapping so that the tree icons and these
        /// bitmaps agree.
        /// </summary>
        public Bitmap GetStatusImage(char c)
        {
            if (c == 'O')
                return StatusImage[0];
            else if (c == 'A' || c == 'M')
                return StatusImage[2];
            else if (c == 'X')
                return StatusImage[3];
            else
                return StatusImage[1];
        }

        public int GetStatusImageIndex(char c)
        {
            if (c == 'O')
                return 0;
            else if (c == 'A' || c == 'M')
                return 2;
            else if (c == 'X')
                return 3;
            else
                return 1;
        }

        public Bitmap GetImage(string str)
        {
            string filename = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName)
                        + "\\" + IMAGE_PATH + "\\" + str;
            
            // A picture that is missing or does not decode is a blank one of the same size.
            if (!File.Exists(filename))
                return new Bitmap(16, 16);

            // The whole file is read into memory, and the loop continues until the array is full
            // because Read may return fewer bytes than requested. An empty file goes straight to
            // decoding, which fails and returns the blank bitmap.
            FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read);
            byte[] b = new byte[fs.Length];

            int readCount = 0;
            do
            {
                readCount += fs.Read(b, readCount, b.Length - readCount);
            }
            while (b.Length > readCount);
            // Closing the file before decoding means the bitmap depends only on the MemoryStream
            // copy, not on the file staying open.
            fs.Close();

            MemoryStream ms = new MemoryStream(b);
            Bitmap image = null;
            try
            {
                image = new Bitmap(ms);
            }
            catch { }
            return image ?? new Bitmap(16, 16);
        }
    }
}
