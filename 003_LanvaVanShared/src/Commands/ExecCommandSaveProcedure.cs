/*
 * Saves a copy of the command tree that holds this command as a procedure description. The path is
 * either built automatically under the user's personal folder or taken from the FileName
 * parameter. The constructor registers the two input parameters that the FileName and Automatic
 * properties read and write. OnStart chooses the path and hands the description to
 * ProcedureDescriptionDatabase.
 */
using System;
using System.IO;
using System.Reflection;

using LanvaVan.Shared.Database;
using LanvaVan.Utils;
using LanvaVan.Utils.Collections;
using LanvaVan.Utils.Sequencer;

namespace LanvaVan.Shared.Commands
{
    [Serializable]
    public class ExecCommandSaveProcedure : ExecCommandBase
    {
        public ExecCommandSaveProcedure()
        {
            // Name and ViewDataID both get the same identifier in one chained assignment.
            Name = ViewDataID = "ExecCommandSaveProcedure";
            LocalizedText = "ExecCommandSaveProcedure";
            // Parameters are looked up by these string keys, so the keys must match the literals
            // used in the FileName and Automatic properties. FileName defaults to an empty string
            // and Automatic defaults to true.
            CommandParameters13.Add(new CommandParameter("FileName", "FileName", new ParameterObject<string>(string.Empty), IParameterDirection.In));
            CommandParameters13.Add(new CommandParameter("Automatic", "Automatic", new ParameterObject<bool>(true), IParameterDirection.In));

            // SetParent runs only after every parameter has been added.
            CommandParameters13.SetParent(this);
        }

        public class ParameterNames
        {
            public const string Automatic = "Automatic";
            public const string FileName = "FileName";
        }

        public override EnumCommandType Type
	    {
            get { return EnumCommandType.Action; }
	    }

        public string FileName
        {
            get
            {
                return CommandParameters13["FileName"].ValueAsString;
            }

            set
            {
                CommandParameters13["FileName"].Value = value;
            }
        }

        public bool Automatic
        {
            get
            {
                return CommandParameters13["Automatic"].ValueAsBoolean;
            }

            set
            {
                CommandParameters13["Automatic"].Value = value;
            }
        }


        protected override void OnStart(object[] obj)
        {
            // The description wraps a clone, made by SerializeHelper, of the root of the command
            // model that contains this command, not just this command.
            ProcedureDescription procdesc = new ProcedureDescription(
                SerializeHelper.Clone(CommandModel.FindRootOfCommandModel(this)));
            // In automatic mode the title is filtered for invalid file characters and ".nox" is
            // appended, so a title of "Run A" gives "Run A.nox". The name is then made unique from
            // its bare file-name part.
            if (Automatic)
            {
                //Get procedure title and create valid filename
                procdesc.FileName = FilePath.FilterInvalidFileCharacters(procdesc.Text) + ".nox";

                //Create unique filename
                procdesc.FileName = FilePath.CreateUniqueFileName(Path.GetFileName(procdesc.FileName));
                var version = Assembly.GetEntryAssembly().GetName().Version;
                // A version of 4.1 gives "<Personal>\NOVA 4.1\Data". Only Major and Minor are
                // used, so builds that differ in later version parts share one folder.
                var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                    string.Format("NOVA {0}.{1}", version.Major, version.Minor), "Data");
                
                // The folder is not created here. If it is missing, the command start fails with
                // DirectoryNotFoundException.
                if (!Directory.Exists(folder))
                    throw new DirectoryNotFoundException();

                // The unique name was computed from the file name alone, and only here is it
                // joined to the folder.
                procdesc.FileName = Path.Combine(folder, procdesc.FileName);
            }
            else
            {
                // In manual mode the FileName parameter is used unchanged.
                procdesc.FileName = FileName;
            }
            ProcedureDescriptionDatabase.SaveProcedureDescription(procdesc, procdesc.FileName);
        }
    }
}
