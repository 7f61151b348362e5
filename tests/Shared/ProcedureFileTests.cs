using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.Serialization;
using System.Text;
using LanvaVan.Renteria.FunctionHandlers;
using LanvaVan.Shared;
using LanvaVan.Shared.Database;
using LanvaVan.Utils.Sequencer;
using Xunit;

namespace Tests.Shared
{
    /// <summary>A procedure file written and read back as the procedure store does it.</summary>
    [Collection(SharedSetup.Collection)]
    public class ProcedureFileTests
    {
        public ProcedureFileTests() => SharedSetup.Ensure();

        [Fact]
        public void AProcedureSavedAndLoadedBackKeepsItsCommandsAndValues()
        {
            ProcedureDescription procedure = DefaultSequences.GetStandardProcedureDescription(DefaultSequences.SupportedSequences.CyclicVoltammetry);
            var cv = procedure.ExecCommand.Commands.OfType<FHCyclicVoltammetry2>().Single();
            cv.CommandParameters13["Upper vertex"].Value = 0.75;
            string fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".nox");
            try
            {
                ProcedureDescription.UnsafeLoader.Save(procedure, fileName);
                ProcedureDescription loaded = ProcedureDescription.Load(fileName, true, o => throw new ApplicationException("No converter available"));

                Assert.Equal(procedure.ExecCommand.Commands.Cast<object>().Select(c => c.GetType()),
                             loaded.ExecCommand.Commands.Cast<object>().Select(c => c.GetType()));
                var loadedCv = loaded.ExecCommand.Commands.OfType<FHCyclicVoltammetry2>().Single();
                Assert.Equal(0.75, loadedCv.CommandParameters13["Upper vertex"].ValueAsDouble);
                Assert.Equal(cv.CommandParameters13["Scanrate"].ValueAsDouble, loadedCv.CommandParameters13["Scanrate"].ValueAsDouble);
            }
            finally
            {
                File.Delete(fileName);
            }
        }

        [Fact]
        public void AProcedureFileHoldingATypeNoProcedureHoldsIsNotRead()
        {
            var sequence = new ExecCommandSequence("procedure");
            var write = new ExecCommandConsoleWrite();
            write.CommandParameters13["Message"].Value = new StringBuilder("0.75");
            sequence.Commands.Add(write);
            string fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".nox");
            try
            {
                ProcedureDescription.UnsafeLoader.Save(new ProcedureDescription(sequence), fileName);

                Assert.Throws<SerializationException>(() => ProcedureDescription.Load(fileName, true, o => throw new ApplicationException("No converter available")));
            }
            finally
            {
                File.Delete(fileName);
            }
        }

        [Fact]
        public void ACellSwitchMadeWithoutAnInterfaceIsSavedAndLoadedBack()
        {
            ProcedureDescription procedure = DefaultSequences.GetStandardProcedureDescription(DefaultSequences.SupportedSequences.CyclicVoltammetry);
            // As made while no instrument is set up: the step has no interface.
            var switchCell = CommandModel.CollectCommands<FHSwitchCell>(procedure.ExecCommand, null, null).First();
            switchCell.HEI = null;
            string fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".nox");
            try
            {
                ProcedureDescription.UnsafeLoader.Save(procedure, fileName);
                ProcedureDescription loaded = ProcedureDescription.Load(fileName, true, o => throw new ApplicationException("No converter available"));

                Assert.Equal(switchCell.CellState, CommandModel.CollectCommands<FHSwitchCell>(loaded.ExecCommand, null, null).First().CellState);
            }
            finally
            {
                File.Delete(fileName);
            }
        }

        [Fact]
        public void TheStoreDoesNotWaitForAFileOrFolderThatIsGoneBeforeItIsRead()
        {
            // As a file the store's watcher saw created and that was deleted before it was read.
            string fileName = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".nox");
            var wait = typeof(LocationManager<ProcedureDescription>).GetMethod("WaitForFile", BindingFlags.NonPublic | BindingFlags.Instance);

            Assert.True(Task.Run(() => wait.Invoke(ProcedureDatabase.Instance, new object[] { fileName })).Wait(5000));
            // The same for a folder.
            var waitForDirectory = typeof(LocationManager<ProcedureDescription>).GetMethod("WaitForDirectory", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.True(Task.Run(() => waitForDirectory.Invoke(ProcedureDatabase.Instance, new object[] { fileName })).Wait(5000));
        }

        /// <summary>A store that keeps the name of each file, as the procedure store keeps its procedures.</summary>
        private sealed class NameStore : LocationManager<string[]>
        {
            public NameStore(string location) : base(location, "*.nox") => Start();
            public FileSystemWatcher Watcher => FileSystemWatcher;
            protected override string[] Load(string fullPath) => new[] { fullPath };
            protected override string[] Reload(string[] value, string fullPath) => value;
            protected override void Rename(string[] value, string newPath) => value[0] = newPath;
        }

        private static void InStore(string[] files, Action<NameStore, string> test)
        {
            string location = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(location);
            foreach (var file in files)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(location, file)));
                File.WriteAllText(Path.Combine(location, file), "");
            }
            var store = new NameStore(location);
            try
            {
                test(store, location);
            }
            finally
            {
                store.Watcher.EnableRaisingEvents = false;
                Directory.Delete(location, true);
            }
        }

        private static void Raise(NameStore store, string on, EventArgs e) =>
            typeof(FileSystemWatcher).GetMethod(on, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(store.Watcher, new object[] { e });

        [Fact]
        public void TheStoreFollowsFilesAndFoldersRenamedUnderIt()
        {
            InStore(new[] { Path.Combine("Foo", "a.nox"), Path.Combine("Foo2", "b.nox"), Path.Combine("Foo22", "c.nox"), "d.nox" }, (store, location) =>
            {
                var added = new List<string>();
                var deleted = new List<string>();
                store.NewEventHandler += (s, e) => added.Add(e.Value[0]);
                store.DeleteEventHandler += (s, e) => deleted.Add(e.Value[0]);

                // A folder renamed takes its files along, not those of a folder whose name starts the same.
                Directory.Move(Path.Combine(location, "Foo"), Path.Combine(location, "Bar"));
                Assert.True(SpinWait.SpinUntil(() => store.CollectionContainsKey(Path.Combine(location, "Bar", "a.nox")), 5000));
                Assert.True(store.CollectionContainsKey(Path.Combine(location, "Foo2", "b.nox")));

                // Mono reports a file renamed as created and deleted; the watcher reports it renamed on Windows.
                store.Watcher.EnableRaisingEvents = false;
                File.Move(Path.Combine(location, "d.nox"), Path.Combine(location, "d.bak"));
                Raise(store, "OnRenamed", new RenamedEventArgs(WatcherChangeTypes.Renamed, location, "d.bak", "d.nox"));
                // Saved under a temporary name and renamed.
                File.WriteAllText(Path.Combine(location, "e.tmp"), "");
                File.Move(Path.Combine(location, "e.tmp"), Path.Combine(location, "e.nox"));
                Raise(store, "OnRenamed", new RenamedEventArgs(WatcherChangeTypes.Renamed, location, "e.nox", "e.tmp"));
                // A folder deleted after one whose name it starts was renamed, reported in turn.
                Directory.Move(Path.Combine(location, "Foo22"), Path.Combine(location, "Baz"));
                Directory.Delete(Path.Combine(location, "Foo2"), true);
                Raise(store, "OnDeleted", new FileSystemEventArgs(WatcherChangeTypes.Deleted, location, "Foo2"));
                Raise(store, "OnRenamed", new RenamedEventArgs(WatcherChangeTypes.Renamed, location, "Baz", "Foo22"));

                Assert.Equal(new[] { Path.Combine(location, "d.nox"), Path.Combine(location, "Foo2", "b.nox") }, deleted);
                Assert.Equal(new[] { Path.Combine(location, "e.nox") }, added);
                Assert.Equal(new[] { Path.Combine(location, "Bar", "a.nox"), Path.Combine(location, "Baz", "c.nox"), Path.Combine(location, "e.nox") },
                             store.GetCollection().Select(pair => pair.Key).OrderBy(key => key));
            });
        }

        [Fact]
        public void TheStoreWatchesOnAfterItsWatcherFailed()
        {
            InStore(new string[0], (store, location) =>
            {
                // As on a buffer overflow of the watcher.
                Raise(store, "OnError", new ErrorEventArgs(new InternalBufferOverflowException()));
                File.WriteAllText(Path.Combine(location, "a.nox"), "");

                Assert.True(SpinWait.SpinUntil(() => store.CollectionContainsKey(Path.Combine(location, "a.nox")), 5000));
            });
        }
    }
}
