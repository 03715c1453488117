/*
 * Keeps the program's settings in a key-value text file next to the executable and moves them
 * between that file and fields on the main form. For each key, propertyList holds a default and a
 * current value. LoadProperty fills the current values from the defaults and then from the file,
 * and copies them onto the main form. SaveProperty copies the main form's values back and rewrites
 * the file, keeping the lines it does not own. The password passes through Protect when saved and
 * Unprotect when loaded.
 */
using System;
using System.Text;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;

namespace MateOn.Util
{
    public class PropertyHandle
    {
        /// <summary>
        /// The file is looked up in the directory of the running assembly's first module, not in
        /// the working directory.
        /// </summary>
        const string propertyFile = "property.txt";

        MainForm main = null;

        
        /// <summary>
        /// Must equal the number of rows in propertyList (10), because the default and save loops
        /// count with it rather than with GetLength.
        /// </summary>
        int PROPERTY_COUNT = 10;
        /// <summary>
        /// Each row is key, default value, current value. AssignVariable and AssignPropertyValue
        /// address rows by index, so the rows must keep this order.
        /// </summary>
        string[,] propertyList = new string[,] { 
            { "DefaultConnectURL", "http://updates.example/MateOn.dummy", string.Empty },
            { "UseDefaultConnect","true",string.Empty },
            { "ID1","","" },
            { "ID2","","" },
            { "PW","","" },
            { "HowToFriendNameShow","3",string.Empty },
            { "HowToGrouping","1",string.Empty },
            { "SoundPlay","On",string.Empty },
            { "FontSize","10",string.Empty },
            { "LoginIP",NetworkBase.LOGIN_IP,string.Empty }
        };
        public PropertyHandle(MainForm main)
        {
            this.main = main;
        }

        /// <summary>
        /// Copies the current values onto the main form. Rows 5 and 6 are parsed without a guard,
        /// so non-numeric text there makes int.Parse throw out of LoadProperty; only FontSize has a
        /// fallback.
        /// </summary>
        private void AssignVariable()
        {
            main.defaultURL = propertyList[0, 2];
            main.useDefaultConnect = propertyList[1, 2].ToLower() == "true";
            main.id1 = propertyList[2, 2];
            main.id2 = propertyList[3, 2];
            main.pw = Unprotect(propertyList[4, 2]);
            main.howToFriendNameShow = int.Parse(propertyList[5, 2]);
            main.howToGrouping = int.Parse(propertyList[6, 2]);
            main.soundPlay = propertyList[7, 2].ToLower() == "on";
            main.loginIP = propertyList[9, 2];
            //FontSize
            try
            {
                // Empty text and unparseable text both give 10.
                main.FontSize = propertyList[8, 2] == "" ? 10 : int.Parse(propertyList[8, 2]);
            }
            catch (Exception ex)
            {
                main.FontSize = 10;
            }
        }

        private void AssignPropertyValue()
        {
            propertyList[0, 2] = main.defaultURL;
            propertyList[1, 2] = main.useDefaultConnect ? "true" : "false";
            propertyList[2, 2] = main.id1;
            propertyList[3, 2] = main.id2;
            propertyList[4, 2] = Protect(main.pw);
            propertyList[5, 2] = main.howToFriendNameShow + "";
            propertyList[6, 2] = main.howToGrouping + "";
            propertyList[7, 2] = main.soundPlay ? "On" : "Off";
            propertyList[8, 2] = main.FontSize + "";
            propertyList[9, 2] = main.loginIP;
        }

        /// <summary>
        /// A missing file reaches the catch through the throw, so the defaults apply.
        /// AssignVariable runs after the try and catch in every case where no exception escapes
        /// them.
        /// </summary>
        public void LoadProperty()
        {
            StreamReader sr = null;
            try
            {
                string file = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + "\\" + propertyFile;
                if (!File.Exists(file))
                    throw new Exception();
                // A line missing from the file keeps its default.
                LoadDefaultProperty();
                sr = new StreamReader(file, System.Text.Encoding.GetEncoding(949));
                string readLine = "";
                while ((readLine = sr.ReadLine()) != null)
                {
                    if (readLine.Trim().Length == 0)
                        continue;
                    if (readLine.StartsWith("#"))
                        continue;
                    if (readLine.IndexOf(":") == -1)
                        continue;
                    string[] tmp = new string[2];
                    tmp[0] = readLine.Substring(0, readLine.IndexOf(":"));
                    tmp[1] = readLine.Substring(readLine.IndexOf(":") + 1);
                    for(int i = 0; i < propertyList.GetLength(0); i++)
                    {
                        if(tmp[0].Trim() == propertyList[i,0])
                        {
                            propertyList[i,2] = tmp[1].Trim();
                            break;
                        }
                    }
                }
                sr.Close();
            }
            catch (Exception ex)
            {
                // An error partway through reading resets every value, including those already
                // read, to the defaults.
                LoadDefaultProperty();
            }
            finally
            {
                if (sr != null) sr.Close();
            }
            AssignVariable();
        }

        /// <summary>
        /// The remembered password is kept encrypted for the current user. A value that does not
        /// decrypt was written in plain text before, and is taken as it stands.
        /// </summary>
        private string Unprotect(string value)
        {
            try
            {
                // Reverses Protect: Base64 to bytes, unprotect for the current user, then UTF-8 to
                // text. Text that is not valid Base64 fails at FromBase64String and is also
                // returned unchanged.
                return Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(value), null, DataProtectionScope.CurrentUser));
            }
            catch (Exception ex)
            {
                return value;
            }
        }

        /// <summary>
        /// The output is Base64, which contains no colon and never starts with '#', so LoadProperty
        /// reads the PW line back whole.
        /// </summary>
        private string Protect(string value)
        {
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(value), null, DataProtectionScope.CurrentUser));
        }

        private void LoadDefaultProperty()
        {
            for (int i = 0; i < PROPERTY_COUNT; i++)
                propertyList[i, 2] = propertyList[i, 1];
        }

        /// <summary>
        /// Returns false if anything throws. An existing file keeps its comments, blank lines,
        /// unknown lines and order, and each known key is rewritten in place as "Key : value"; keys
        /// not found are appended in table order. For example, "# note", "ID1:a", "Foo:b" becomes
        /// "# note", "ID1 : " plus main.id1, "Foo:b", followed by the nine other keys.
        /// </summary>
        public bool SaveProperty()
        {
            AssignPropertyValue();

            StreamReader sr = null;
            MemoryStream ms = null;
            StreamWriter sw = null;
            try
            {
                string file = Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetModules()[0].FullyQualifiedName) + "\\" + propertyFile;
                if (File.Exists(file))
                {
                    sr = new StreamReader(file, System.Text.Encoding.GetEncoding(949));
                    ms = new MemoryStream();
                    sw = new StreamWriter(ms, System.Text.Encoding.GetEncoding(949));
                    bool[] saved = new bool[PROPERTY_COUNT];
                    string readLine = null;
                    while ((readLine = sr.ReadLine()) != null)
                    {
                        if (readLine.Trim().Length == 0 || readLine.StartsWith("#"))
                        {
                            sw.Write(readLine);
                            sw.WriteLine();
                            continue;
                        }

                        // Splits at the first colon only, as LoadProperty does, so values that
                        // contain colons stay intact.
                        string[] tmp = readLine.Split(new char[] { ':' }, 2);
                        if (tmp.Length != 2)
                        {
                            sw.Write(readLine);
                            sw.WriteLine();
                            continue;
                        }
                        int i;
                        for (i = 0; i < propertyList.GetLength(0); i++)
                        {
                            if (tmp[0].Trim() == propertyList[i, 0])
                            {
                                sw.Write(propertyList[i, 0] + " : " + propertyList[i, 2]);
                                sw.WriteLine();
                                saved[i] = true;
                                break;
                            }
                        }
                        // The loop ran to the end without a match, so the line belongs to no known
                        // key and is copied unchanged.
                        if (i == propertyList.GetLength(0))
                        {
                            sw.Write(readLine);
                            sw.WriteLine();
                        }
                    }
                    // The reader must be closed before File.Delete below can remove the file.
                    sr.Close();
                    for (int j = 0; j < PROPERTY_COUNT; j++)
                    {
                        if (saved[j])
                            continue;
                        sw.Write(propertyList[j, 0] + " : " + propertyList[j, 2]);
                        sw.WriteLine();
                    }
                }
                else
                {
                    ms = new MemoryStream();
                    sw = new StreamWriter(ms, System.Text.Encoding.GetEncoding(949));
                    for (int j = 0; j < PROPERTY_COUNT; j++)
                    {
                        sw.Write(propertyList[j, 0] + " : " + propertyList[j, 2]);
                        sw.WriteLine();
                    }
                }
                // The whole new content is complete in memory before the file is deleted. The
                // buffer is then decoded with code page 949 and written out as UTF-8.
                sw.Flush();
                sw.Close();
                File.Delete(file);
                StreamWriter sw1 = new StreamWriter(file, false, Encoding.UTF8);
                byte[] bt = ms.ToArray();
                string str = System.Text.Encoding.GetEncoding(949).GetString(bt,0,bt.Length);
                char[] ch = str.ToCharArray();
                sw1.Write(ch, 0, ch.Length);
                sw1.Flush();
                sw1.Close();
                
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
            finally
            {
                if (sr != null) sr.Close();
                if (ms != null) ms.Close();
            }
        }

    }
}
