/*
 * Stores and removes a child's picture as a file in the app's local data folder and keeps the
 * child's PathToImage in step with that file. Both SaveImageFile overloads follow the same steps:
 * build the child<ID>.jpg path, delete any old file, then either clear PathToImage when given null
 * or copy the new data in and store its path, saving the child in both cases. LoadImageBytesAsync
 * reads a stored picture back and returns an empty array for an empty path or any read error.
 */
using Nortabex.Model;
using Plugin.Media.Abstractions;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Nortabex.Helper
{
    public class ImageManipulation
    {
        public static async Task SaveImageFile(MediaFile imageFile, Child child)
        {

            string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            // The file name depends only on the ID, so child 7 always maps to child7.jpg and a new
            // picture replaces the old one.
            string filename = string.Format("child{0}.jpg", child.ID);

            string filePath = Path.Combine(path, filename);

            // The old file is removed before branching, so passing null deletes the picture as
            // well as clearing the path.
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            if (imageFile == null)
            {
                child.PathToImage = "";
                await DatabaseService.ChildrenDatabase.SaveChildAsync(child);
            }
            else
            {
                // FileMode.Create truncates any file at the path, and both streams are disposed
                // before PathToImage is set.
                using (FileStream saveImage = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                using (Stream imageStream = imageFile.GetStream())
                {
                    await imageStream.CopyToAsync(saveImage);
                }
                child.PathToImage = filePath;
                await DatabaseService.ChildrenDatabase.SaveChildAsync(child);
            }
        }

        public static async Task SaveImageFile(Stream imageStream, Child child)
        {

            string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            string filename = string.Format("child{0}.jpg", child.ID);

            string filePath = Path.Combine(path, filename);

            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            // The caller's stream is copied from its current position and is left open for the
            // caller to dispose.
            if (imageStream == null)
            {
                child.PathToImage = "";
                await DatabaseService.ChildrenDatabase.SaveChildAsync(child);
            }
            else
            {
                using (FileStream saveImage = new FileStream(filePath, FileMode.Create, FileAccess.Write))
                {
                    await imageStream.CopyToAsync(saveImage);
                }
                child.PathToImage = filePath;
                await DatabaseService.ChildrenDatabase.SaveChildAsync(child);
            }
        }

        public static async Task<byte[]> LoadImageBytesAsync(string filePath)
        {
            try
            {
                // An empty path means no picture; a null path throws here, is caught, and also
                // yields an empty array.
                if (filePath.Length == 0)
                {
                    return new byte[] { };
                }


                // The blocking file read runs on the thread pool so the caller's thread is not
                // held while it reads.
                return await Task.Run(() =>
                {
                    return File.ReadAllBytes(filePath);
                });

            }
            catch (Exception)
            {
                return new byte[] { };
            }
        }

        public static void RemoveImage(string pathToImage)
        {
            // An empty path means no picture was stored; a missing file is also skipped, so
            // calling this twice does no harm.
            if(pathToImage.Length == 0)
            {
                return;
            }
            if (File.Exists(pathToImage))
            {
                File.Delete(pathToImage);
            }
        }
    }

}
