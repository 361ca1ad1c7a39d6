using System;
using System.IO;
using VIManager.Common;

namespace MiviTix.Utils
{
    public class UpdateFwLibAndDefinationFileHelper
    {
        /// <summary>
        /// method to back up FW file library and defination task
        /// </summary>
        /// <param name="sourcePath">path of the file/folder </param>
        /// <param name="backupType">type of back up 1- defination file, 0- directory </param>
        public bool backUpFwFileLibDefination(string sourcePath, int backupType)
        {
            try
            {
                switch (backupType)
                {
                    //FW file Library back up
                    case 0:
                        // The source folder sits under the application base directory, which .NET
                        // returns with a trailing separator, so plain concatenation yields a valid
                        // path.
                        string sourceFolderPath = AppDomain.CurrentDomain.BaseDirectory + "Firmware_Library_Uploads";

                        // The timestamp suffix (24-hour clock) keeps repeated backups apart.
                        string destinationFolderPath = new DirectoryInfo(sourcePath + @"\Firmware_Library_Uploads").FullName
                                            + "_" + DateTime.Now.ToString("ddMMyyyyHHmmss");

                        if (Directory.Exists(sourceFolderPath))
                        {
                            // Move, not copy: the library folder is gone afterwards, so a fresh
                            // upload starts from an empty library.
                            Directory.Move(sourceFolderPath, destinationFolderPath);
                        }
                        else
                        {
                            Log.Writelog("Firmware file directory back up operation failed because of Source directory :" + sourceFolderPath + " and" +
                                                                    " destination directory : " + destinationFolderPath + " not correct.");
                        }
                        break;
                    //FW defination files back up
                    case 1:
                        // sourcePath is joined with no separator, so it must already end with one.
                        string sourceFile = sourcePath + @"FirmwareLibrary.xml";
                        // The backup lands beside the source; e.g.
                        // "FirmwareLibrary_05032024213015.XML".
                        string destinationFile = sourcePath + new FileInfo(sourceFile)?.Name?.Split('.')[0] + "_" + DateTime.Now.ToString("ddMMyyyyHHmmss") + ".XML";

                        // A missing source is only logged and the method still returns true; false
                        // means an exception was thrown.
                        if (File.Exists(sourceFile))
                        {
                            File.Move(sourceFile, destinationFile);
                        }
                        else
                        {
                            Log.Writelog("Firmware defination File back up operation failed because of source not present at path  :" + sourceFile + ".");
                        }
                        break;

                    // Any backupType other than 0 or 1 does nothing and reports success.
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                Log.LogExp(e, "ONVIFManager->UpdateFwLibAndDefinationFileHelper->backUpFwFileLibDefination()-> Exception ->", true);
                return false;
            }
            return true;
        }
    }
}
