/*
 * Stand-in for the COM document store that an application hands to TwImageListView as its
 * IDocumentManager: an in-memory store of objects (image bytes) with reference counts, thumbnails
 * made by resizing, and PDF page counts read from the file's page objects. No PDF renderer runs
 * here, so ExtractPage stores a blank letter-size page at the given resolution under
 * filePath + "_Page" + pageNum. Used by the example program and the tests.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using BelreTo.Interface;
using BelreTo.Utils;

namespace BelreTo.Stubs
{
    public class MemoryDocumentManager : IDocumentManager
    {
        private readonly Dictionary<string, byte[]> objects = new Dictionary<string, byte[]>();
        private readonly Dictionary<string, int> references = new Dictionary<string, int>();

        private int GetReferenceCount(string key)
        {
            int count;
            return references.TryGetValue(key, out count) ? count : 0;
        }

        public int GetNumberOfPages(string file, string password)
        {
            string text = Encoding.GetEncoding("ISO-8859-1").GetString(File.ReadAllBytes(file));
            return Regex.Matches(text, @"/Type\s*/Page(?![A-Za-z])").Count;
        }

        public void ExtractPage(string filePath, string password, int pageNum, int resolution)
        {
            if (resolution <= 0)
            {
                resolution = 72;
            }
            using (Bitmap page = new Bitmap((int)(8.5 * resolution), 11 * resolution))
            using (Graphics g = Graphics.FromImage(page))
            {
                g.Clear(Color.White);
                SetObject(filePath + "_Page" + pageNum, page.ImageToByte());
            }
        }

        public void DeleteObject(string key)
        {
            if (references.ContainsKey(key) && --references[key] <= 0)
            {
                references.Remove(key);
                objects.Remove(key);
            }
        }

        public byte[] GetObject(string key)
        {
            return objects[key];
        }

        public byte[] GetThumbnailFromFile(string filePath, int pageNum, int width, int height)
        {
            using (Image image = Image.FromFile(filePath))
            {
                image.SelectActiveFrame(FrameDimension.Page, pageNum);
                using (Bitmap page = new Bitmap(image))
                {
                    return page.ResizeBitmap(width, height, true, PixelFormat.Format32bppArgb).ImageToByte();
                }
            }
        }

        public byte[] GetThumbnail(string key, int width, int height)
        {
            using (Bitmap image = new Bitmap(new MemoryStream(objects[key])))
            {
                return image.ResizeBitmap(width, height, true, PixelFormat.Format32bppArgb).ImageToByte();
            }
        }

        public void SetObject(string key, object bytes)
        {
            objects[key] = (byte[])bytes;
            AddObjectRef(key);
        }

        public bool ContainsKey(string key)
        {
            return objects.ContainsKey(key);
        }

        public void AddObjectRef(string key)
        {
            references[key] = GetReferenceCount(key) + 1;
        }

        public void ReleaseDocument(string filePath)
        {
            foreach (string key in objects.Keys.Where(k => k.StartsWith(filePath + "_Page")).ToList())
            {
                objects.Remove(key);
                references.Remove(key);
            }
        }
    }
}
