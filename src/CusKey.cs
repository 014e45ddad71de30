/*
 * Finds the key-binding XML file for the scripts folder, then either reads the bindings from it
 * or, when it is absent, writes the defaults there and returns them. LoadXML is the only entry
 * point, and XmlSerializer maps each public Keys field to an element.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Xml.Serialization;

[Serializable]
public class CusKey
{


   public static CusKey LoadXML()
   {
      string FilePath = "Blade_Fix02_Keys.Xml"; // keys XML file name

      // determine the file name
      string currentPath = Environment.CurrentDirectory;
      if (!currentPath.EndsWith("\\")) currentPath = currentPath + "\\";
      // Removing separators and colons leaves a flat string ending in the last folder name, e.g.
      // C:\Game\scripts\ becomes CGamescripts.
      string currentFolderName = currentPath.Replace("/","").Replace("\\","").Replace(":","");
      
      if(!currentFolderName.ToLower().Trim().EndsWith("scripts"))
      {
      	// When the working directory is not already the scripts folder, the file is placed in its
      	// scripts subfolder.
      	currentPath = currentPath + "scripts\\";
      }
      FilePath = currentPath + FilePath;

      // load existing or create new

      if (File.Exists(FilePath)) // File EXISTS, we will Read it from file and deserialize
      {
         CusKey rkcfg = null;
         using (FileStream filestrm = File.OpenRead(FilePath))
         {
            // Deserialize the keys from the file
            XmlSerializer serializer = new XmlSerializer(typeof(CusKey));
            rkcfg = (CusKey)serializer.Deserialize(filestrm);
         }
         if (rkcfg != null)
         {
            return rkcfg;

         }
        else
        {
           throw new Exception("Load Keys Error");
        }
      }
      else // File DOESNT EXIST, create a new file
      {
         // Field initializers supply the defaults that are written out.
         CusKey newCfg = new CusKey();
         // Create a file to write to
         using (FileStream filestrm = File.OpenWrite(FilePath))
         {
            // Serialize the default keys into the file
            XmlSerializer serializer = new XmlSerializer(typeof(CusKey));
            serializer.Serialize(filestrm, newCfg);
         }
         return newCfg;
      }
   }

   /// <summary>
   /// Elements absent from an existing file keep these initial values after deserialization.
   /// </summary>
   public Keys TurnCar180 = Keys.MButton; 
   public Keys Lshift = Keys.LShiftKey;
   public Keys Lctrl = Keys.LControlKey;
   public Keys SpawnCar = Keys.F4;
   public Keys AddGuard = Keys.F5;
   public Keys CfgGuard = Keys.F6;
   public Keys GudIndexUp = Keys.F8;
   public Keys GudIndexDown = Keys.F7;
   public Keys CarIndexUp = Keys.U;
   public Keys CarIndexDown = Keys.Y;
   public Keys NikoInvincible = Keys.I;
   public Keys BoomAndWanted = Keys.O;
}
