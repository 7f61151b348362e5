/*
 * Builds the set of timing test profiles for one instrument connection and keeps the reference
 * settings that tune them. Create first checks that the files exist. It then loads GetSetValue
 * entries from a binary file, binds each entry to the connection and wraps it in a
 * TestProfileGetSetValue. These wrapped profiles are appended after the six hardcoded ones. Next,
 * the tests count and timer of any matching reference profile are copied onto them. Reference
 * profiles are read lazily from an XML file named per processor and serial, and Dispose releases
 * every test profile. The nested helper class loads, edits through a dialog and saves the
 * GetSetValue list, and DetermineTestFilesLocation finds the folder that holds it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LanvaVan.Renteria.Apk;
using LanvaVan.Utils;

namespace LanvaVan.Renteria.TestAdvanced
{
    public class TestProfileManager : IDisposable
    {
        #region create

        /// <summary>
        /// With the default empty pathGetSetValue, both file names have no folder, so they resolve
        /// against the current directory. A missing reference file is tolerated only when
        /// ignoreMissingReferenceFile is true, and then no overrides are applied. The GetSetValues
        /// file is always required.
        /// </summary>
        public static TestProfileManager Create(RenteriaConnection connection, bool ignoreMissingReferenceFile = false, string pathGetSetValue="")
        {
            string fileNameReferenceProfiles = GetReferenceProfilesFileName(connection.RenteriaConnectionInfo, pathGetSetValue);
            if (!System.IO.File.Exists(fileNameReferenceProfiles) && !ignoreMissingReferenceFile)
            {
                throw new ApplicationException(string.Format("Profile references file not found ({0}).", fileNameReferenceProfiles));
            }
            string filenameGetSetValues = GetSetValueTests.GetSetValuesToTestFilename(pathGetSetValue);
            if (!System.IO.File.Exists(filenameGetSetValues))
            {
                throw new ApplicationException(string.Format("GetSetValueTests file not found ({0}).", filenameGetSetValues));
            }

            TestProfileManager tpm = new TestProfileManager(fileNameReferenceProfiles, filenameGetSetValues);

            // The existence check above matters here: because the file is known to exist, a read
            // or deserialization failure throws instead of quietly giving an empty list.
            List<GetSetValue> gsValues = GetSetValueTests.LoadGetSetValuesToTest(tpm.GetSetValues_Filename);

            // Each value is attached to the connection's function call layer before any profile
            // wraps it.
            gsValues.ForEach(g => g.CreateOrAddRefEmbObject(true, connection.Ast.Communication.FunctionCallLayer));
            List<TestProfileGetSetValue> getsetValueTestProfiles = new List<TestProfileGetSetValue>();
            gsValues.ForEach(g => getsetValueTestProfiles.Add(new TestProfileGetSetValue(connection, g)));
                
            // Hardcoded profiles go in first. If a GetSetValue profile shares a NameID with one of
            // them, FindTestProfile returns the hardcoded one, because List.Find stops at the
            // first match.
            tpm.TestProfiles.AddRange(GetHardcodedTestProfiles(connection));
            tpm.TestProfiles.AddRange(getsetValueTestProfiles);
            // ReleaseConnection runs only after every wrapper profile has been constructed.
            gsValues.ForEach(g => g.ReleaseConnection());
            // Reading ReferenceProfiles here triggers the lazy XML load. For example, a reference
            // "NullMeting_T0" with NrOfTests 500 replaces the hardcoded 1000. Reference entries
            // with no matching test profile are ignored.
            tpm.ReferenceProfiles.ForEach(rp =>
                {
                    TestProfile tp = tpm.FindTestProfile(rp);
                    if (tp != null)
                    {
                        tp.NrOfTests = rp.NrOfTests;
                        tp.UseTimerX = rp.UseTimerX;
                    }
                });
            return tpm;
        }

       /// <summary>
       /// The same release of every profile runs whether the call comes from Dispose or from the
       /// finalizer.
       /// </summary>
       protected virtual void Dispose(bool disposing)
       {
           TestProfiles.ForEach(p => p.Release());               
       }

        /// <summary>Release the test profiles</summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>Destructor</summary>
        ~TestProfileManager()
        {
            Dispose(false);
        }
        #endregion

        /// <summary>
        /// Static helpers that keep the list of GetSetValue tests in a binary file and let a user
        /// edit it in a modal WinForms dialog.
        /// </summary>
        public class GetSetValueTests
        {
            /// <summary>
            /// Gathers candidate modules: a PGSTAT302N electrochemical interface, the wait and IO
            /// objects, and one module at index 0 for each enum value the factory reports it can
            /// create. A module whose creation throws is silently left out. Only objects
            /// implementing IGetSetValueDescriptor are returned.
            /// </summary>
            private static System.Collections.Generic.List<HObjectBase> GetAllHObjects() 
            {
                List<HObjectBase> lst = new List<HObjectBase>();
                lst.Add(RenteriaFactory.CreateElectroChemicalInterface(RenteriaModule.PGSTAT302N));
                lst.Add(new LanvaVan.Renteria.IO.HWait());
                lst.Add(new LanvaVan.Renteria.IO.HAutolabIO());
                foreach (LanvaVan.Renteria.RenteriaModule mod in Enum.GetValues(typeof(LanvaVan.Renteria.RenteriaModule)))
                {
                    if (RenteriaFactory.CanCreateHRenteriaModule(mod))
                    {
                        HRenteriaModuleBase h = null;
                        try
                        {
                            h = null; // if exception in CreateHRenteriaModule we want null 
                            h = RenteriaFactory.CreateHRenteriaModule(mod, 0);
                            lst.Add(h);
                        }
                        catch { }
                    }
                }
                return new List<HObjectBase>( lst.FindAll(m => m is LanvaVan.Renteria.IGetSetValueDescriptor) );
            }

            public static List<GetSetValue> EditGetSetValuesToTest(List<GetSetValue> gsValues)
            {
                return EditGetSetValuesToTest(GetAllHObjects() ,gsValues);
            }

            /// <summary>
            /// Any dialog result other than OK returns the caller's list unchanged. On OK, a new
            /// list is copied from the dialog's data source.
            /// </summary>
            public static List<GetSetValue> EditGetSetValuesToTest(List<HObjectBase> getsetValueModules, List<GetSetValue> gsValues)
            {
                GetSetValueCollectionEditorDialog frm = new GetSetValueCollectionEditorDialog();
                Renteria.TheRenteria.DefaultInstance.GetInstrument();
                
                getsetValueModules.ForEach(m => frm.AddHObject(m));
                frm.DataSource = gsValues;
                if (frm.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return gsValues;

                return new List<GetSetValue>(frm.DataSource);                
            }

            /// <summary>
            /// A missing file gives an empty list to edit. The list is saved even when the dialog
            /// is cancelled, which rewrites the loaded content.
            /// </summary>
            public static List<GetSetValue> LoadEditAndSaveGetSetValuesToTest(string filenameGetSetValues)
            {
                List<GetSetValue> gsValues = LoadGetSetValuesToTest(filenameGetSetValues);
                gsValues = EditGetSetValuesToTest(gsValues);
                SaveGetSetValuesToTest(filenameGetSetValues, gsValues);
                return gsValues;
            }

            public static void SaveGetSetValuesToTest(string fileName, List<GetSetValue> gsvTest)
            {
                LanvaVan.Utils.SerializeHelper.Serialize(fileName, gsvTest);
            }

            public static List<GetSetValue> LoadGetSetValuesToTest(string fileName)
            {
                List<GetSetValue> gsvTest = new List<GetSetValue>();
                // A missing file yields an empty list; a file that exists but cannot be read or
                // deserialized makes the exception propagate.
                try
                {
                    gsvTest = LanvaVan.Utils.SerializeHelper.Deserialize<List<GetSetValue>>(fileName);                    
                }
                catch
                {
                    if (System.IO.File.Exists(fileName))
                        throw;
                }
                return gsvTest;
            }

            /// <summary>
            /// For example, "Tests" gives "Tests\GetSetValues.bin" on Windows, and "" gives just
            /// "GetSetValues.bin".
            /// </summary>
            public static string GetSetValuesToTestFilename(string pathGetSetValue)
            {
                return System.IO.Path.Combine(pathGetSetValue, "GetSetValues.bin");
            }
        }

        /// <summary>
        /// The constructor is private, so instances come only from Create, which also fills
        /// TestProfiles.
        /// </summary>
        private TestProfileManager(string fileNameOfReferenceProfiles, string fileNameGetSetValues)
        {
            TestProfiles = new List<TestProfile>();
            ReferenceProfiles_Filename = fileNameOfReferenceProfiles;
            GetSetValues_Filename = fileNameGetSetValues;
        }
        public string GetSetValues_Filename { get; private set; }

        public string ReferenceProfiles_Filename { get; private set; }

        /// <summary>
        /// The setter allows the list to be replaced. Dispose releases whatever list is held at
        /// that time.
        /// </summary>
        public List<TestProfile> TestProfiles { get; set; }

        /// <summary>
        /// Stays null until ReferenceProfiles is first read.
        /// </summary>
        List<ReferenceProfile> _referenceProfiles = null;
        /// <summary>
        /// The first read loads the list from XML, and later reads return that same list. Edits to
        /// it therefore persist in memory until SaveReferenceProfiles writes them out.
        /// </summary>
        public List<ReferenceProfile> ReferenceProfiles
        { 
            get
            {
                if (_referenceProfiles == null)
                {
                    _referenceProfiles = LoadReferenceProfiles(); 
                }
                return _referenceProfiles; 
            }
        }

        public ReferenceProfile FindReferenceProfile(TestProfile tp)
        {
            return FindReferenceProfile(tp.NameID);
        }

        /// <summary>
        /// Uses string.Equals, which is ordinal and case-sensitive. Returns the first match, or
        /// null when none matches.
        /// </summary>
        public ReferenceProfile FindReferenceProfile(string nameID)
        {
            return ReferenceProfiles.Find(p => p.NameID.Equals(nameID));
        }

        public TestProfile FindTestProfile(ReferenceProfile rp)
        {
            return FindTestProfile(rp.NameID);
        }

        public TestProfile FindTestProfile(string nameID)
        {
            return TestProfiles.Find(p => p.NameID.Equals(nameID));
        }

        /// <summary>
        /// Three null-measurement profiles run 1000 times each on Timer0, Timer1 and Timer2.
        /// Prepare_T0, Prepare_T1 and GetCount_T1 run 100 times each and keep TestProfile's default
        /// UseTimerX. Each method to profile is taken from its own profile instance.
        /// </summary>
        public static List<TestProfile> GetHardcodedTestProfiles(RenteriaConnection connection)
        {
            List<TestProfile> profiles = new List<TestProfile>();
            TestProfile tp = null;

            tp = new TestProfile(connection);
            tp.NameID = "NullMeting_T0";
            tp.NrOfTests = 1000;
            tp.UseTimerX = TestProfile.TimerX.Timer0;
            tp.MethodToProfile = tp.GetProfileMethod_NullMeting();
            profiles.Add(tp);

            tp = new TestProfile(connection);
            tp.NameID = "NullMeting_T1";
            tp.NrOfTests = 1000;
            tp.UseTimerX = TestProfile.TimerX.Timer1;
            tp.MethodToProfile = tp.GetProfileMethod_NullMeting();
            profiles.Add(tp);

            tp = new TestProfile(connection);
            tp.NameID = "NullMeting_T2";
            tp.NrOfTests = 1000;
            tp.UseTimerX = TestProfile.TimerX.Timer2;
            tp.MethodToProfile = tp.GetProfileMethod_NullMeting();
            profiles.Add(tp);

            tp = new TestProfile(connection);
            tp.NameID = "Prepare_T0";
            tp.NrOfTests = 100;
            tp.MethodToProfile = tp.GetProfileMethod_Prepare_T0();
            profiles.Add(tp);

            tp = new TestProfile(connection);
            tp.NameID = "Prepare_T1";
            tp.NrOfTests = 100;
            tp.MethodToProfile = tp.GetProfileMethod_Prepare_T1();
            profiles.Add(tp);

            tp = new TestProfile(connection);
            tp.NameID = "GetCount_T1";
            tp.NrOfTests = 100;
            tp.MethodToProfile = tp.GetProfileMethod_GetCount_T1();
            profiles.Add(tp);

            return profiles;
        }

        #region Load & Save ReferenceProfiles
        /// <summary>
        /// If LoadOrDefault does not load the file, it falls back to a fresh empty list, so
        /// ReferenceProfiles is not null.
        /// </summary>
        List<ReferenceProfile> LoadReferenceProfiles()
        {
            return XmlSerialize.LoadOrDefault(ReferenceProfiles_Filename, new List<ReferenceProfile>());
        }

        /// <summary>
        /// If ReferenceProfiles was never read, this access loads the file first and then writes it
        /// back.
        /// </summary>
        public void SaveReferenceProfiles()
        {
            XmlSerialize.Save(ReferenceProfiles_Filename, ReferenceProfiles);
        }
        #endregion

        /// <summary>
        /// For example, a serial "AB#12" gives "ProfileReferences.&lt;processor&gt;.AB_12.xml",
        /// because '#' is replaced by '_'.
        /// </summary>
        public static string GetReferenceProfilesFileName(RenteriaConnectionInfo info, string path)
        {
            string sn = info.InstrumentId.SerialUsedInUI;
            return System.IO.Path.Combine(path, string.Format("ProfileReferences.{0}.{1}.xml", info.Processor, sn.Replace("#", "_")));
        }

        #region DetermineTestFilesLocation
        public static string DetermineTestFilesLocation()
        {
            return DetermineTestFilesLocation(System.IO.Directory.GetCurrentDirectory());
        }

        public static string DetermineTestFilesLocation(string fldr)
        {
            // Passing an empty folder makes the search pattern the bare file name
            // "GetSetValues.bin".
            string gsvFilename = GetSetValueTests.GetSetValuesToTestFilename("");
            return DetermineTestFilesLocation(fldr, gsvFilename);
        }

        public static string DetermineTestFilesLocation(string fldr, string gsvFilename)
        {

            // Searches every subfolder and throws FileNotFoundException when nothing is found.
            // When several files match, the folder of the first array entry is returned, and
            // GetFiles does not guarantee any order.
            string[] GetSetValueTestFiles = System.IO.Directory.GetFiles(fldr, gsvFilename, System.IO.SearchOption.AllDirectories);
            if (GetSetValueTestFiles.Count() == 0)
            {
                throw new System.IO.FileNotFoundException(string.Format("Folder:{0} file: {1}", fldr, gsvFilename));
            }
            return System.IO.Path.GetDirectoryName(GetSetValueTestFiles[0]);
        }
        #endregion

    }
}
