/*
 * Checks the WPF editors of the shared assembly without creating any WPF object. XAML and
 * code-behind are read as text from the source tree, found relative to this file, and view model
 * types are loaded by name from the assembly of ProcedureDescription. The first data binding
 * segments of each XAML are compared with the public instance properties of its view models. Apply
 * methods are invoked by reflection to see what reaches the commands. Image names found in source
 * code are compared with the assembly's embedded resources. The tests therefore need the sources
 * on disk as well as the built assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using LanvaVan.Renteria;
using LanvaVan.Renteria.Levels;
using LanvaVan.Renteria.Parameters;
using LanvaVan.Utils.Sequencer;
using Xunit;

namespace Tests.Shared
{
    /// <summary>The WPF editors of LanvaVan.Shared, read without WPF (which does not run under Mono).</summary>
    [Collection(SharedSetup.Collection)]
    public class WpfEditorTests
    {
        public WpfEditorTests() => SharedSetup.Ensure();

        /// <summary>
        /// The editors' view models are not referenced directly here, so they are resolved from
        /// this assembly by their full names.
        /// </summary>
        private static readonly Assembly Shared = typeof(LanvaVan.Shared.ProcedureDescription).Assembly;

        /// <summary>
        /// CallerFilePath fills here with this source file's path at compile time, so
        /// 003_LanvaVanShared/src is found two directories up whatever the working directory is.
        /// </summary>
        private static string SourceOf(string xaml, [CallerFilePath] string here = "") =>
            Path.Combine(Path.GetDirectoryName(here), "..", "..", "003_LanvaVanShared", "src", xaml);

        /// <summary>The first name of each data binding path of the XAML (bindings to elements or other sources left aside).</summary>
        private static IEnumerable<string> BindingPaths(string xaml)
        {
            // Every attribute of every element is scanned, so bindings nested at any depth count.
            // Values with ElementName, RelativeSource or Source are dropped because they do not
            // bind to the view model.
            var values = XDocument.Load(SourceOf(xaml)).Descendants().SelectMany(e => e.Attributes()).Select(a => a.Value)
                .Where(v => v.StartsWith("{Binding") && !Regex.IsMatch(v, @"ElementName=|RelativeSource=|Source="));
            foreach (var value in values)
            {
                // Takes the path that follows "{Binding", with or without "Path=", up to a comma,
                // brace, equals sign or whitespace. For "{Binding Path=Summary.Count,
                // Mode=OneWay}" the group is "Summary.Count"; a bare "{Binding}" gives an empty
                // group and is skipped.
                var path = Regex.Match(value, @"^\{Binding\s*(?:Path=)?([^,}=\s]*)").Groups[1].Value;
                // Only the segment before the first dot, bracket or parenthesis is returned, so
                // "Summary.Count" gives "Summary" and "Items[0]" gives "Items"; deeper property
                // names are never checked.
                if (path.Length > 0)
                    yield return Regex.Match(path, @"^[^.\[(]+").Value;
            }
        }

        /// <summary>
        /// Each row gives one XAML and the types, or the code-behind file, whose members its
        /// bindings may name. For a .cs entry, a regex takes the names in "public Type Name" lines
        /// that end or open a brace, so methods, whose names are followed by parentheses, are not
        /// collected.
        /// </summary>
        [Theory]
        [InlineData("Editors/ChronoMethodsEditor/ChronoMethodsEditor.xaml", "Editors.ChronoMethodsEditor.LevelViewModel")]
        [InlineData("Editors/FraEditor/FraEditor.xaml", "Editors.FraEditor.FraEditorViewModel")]
        [InlineData("Editors/AutolabControlEditor/AutolabControlEditor.xaml", "Editors.AutolabControlEditor.AutolabControlViewModel",
            "Editors.AutolabControlEditor.AutolabControlViewModel+SummaryItem", "Editors.AutolabControlEditor.BAViewModel")]
        [InlineData("Editors/AutolabControlEditor/BAControl.xaml", "Editors.AutolabControlEditor.BAViewModel")]
        [InlineData("Editors/AutolabControlEditor/EqcmControl.xaml", "Editors.AutolabControlEditor.EqcmViewModel")]
        [InlineData("Editors/AutolabControlEditor/FraControl.xaml", "Editors.AutolabControlEditor.FraViewModel")]
        [InlineData("Editors/AutolabControlEditor/MdeControl.xaml", "Editors.AutolabControlEditor.MdeViewModel")]
        [InlineData("Editors/AutolabControlEditor/PXControl.xaml", "Editors.AutolabControlEditor.PXViewModel")]
        [InlineData("Editors/FraEditor/FrequencyScanControl.xaml", "Editors.FraEditor.FraEditorViewModel")]
        [InlineData("Editors/FraEditor/FrequencyScanControl.xaml", "Editors/FraEditor/AddRangeDialog.xaml.cs")]
        public void EveryBindingOfAnEditorNamesAPropertyItsViewModelsOffer(string xaml, params string[] viewModels)
        {
            // A window is its own view model; its type does not load without WPF, so its code is read.
            var names = viewModels.SelectMany(name => name.EndsWith(".cs")
                ? Regex.Matches(File.ReadAllText(SourceOf(name)), @"public [\w.]+ (\w+)\s*(\{|$)", RegexOptions.Multiline).Cast<Match>().Select(m => m.Groups[1].Value)
                : Shared.GetType("LanvaVan.Shared." + name, true).GetProperties(BindingFlags.Public | BindingFlags.Instance).Select(p => p.Name)).ToList();
            // FraEditor.xaml also binds to the columns of an FIAScan's data table, so the column
            // names of a new FIAScan are added as allowed names.
            if (xaml.EndsWith("FraEditor.xaml"))
                names.AddRange(new FIAScan().Table.Columns.Cast<System.Data.DataColumn>().Select(c => c.ColumnName));

            var paths = BindingPaths(xaml).ToList();
            // Without this check, a XAML in which no binding matched would pass the Except check
            // below with nothing tested.
            Assert.NotEmpty(paths);
            // Except gives the distinct paths that no listed view model offers, so an empty result
            // means every binding resolves.
            Assert.Empty(paths.Except(names));
        }

        [Fact]
        public void TheChronoEditorKeepsTheSetpointReferenceOfEachStep()
        {
            // Two LevelShortSetpoint steps of 0.1 are placed in the container, one relative to the
            // reference potential and one to the open circuit potential. The casts require
            // Setpoint to be a CommandHParameter over an HSetpointParameter.
            var levels = new LevelsContainer();
            var steps = new[] { SetpointReference.ReferencePotential, SetpointReference.OpenCircuitPotential }.Select(reference =>
            {
                var step = new LevelShortSetpoint(0.1);
                ((HSetpointParameter)((CommandHParameter)step.CommandParameters13["Setpoint"]).HParameter).RelativeTo = reference;
                levels.Commands.Add(step);
                return step;
            }).ToList();

            // As the editor's OK applies the levels it opened with.
            var viewModel = Activator.CreateInstance(Shared.GetType("LanvaVan.Shared.Editors.ChronoMethodsEditor.LevelViewModel", true),
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { levels }, null);
            // The constructor is looked up with NonPublic as well, so a non-public constructor
            // taking the container also works. Apply writes the view model's state back into the
            // steps it was built from.
            viewModel.GetType().GetMethod("Apply").Invoke(viewModel, null);

            // The reference of each step is joined in step order, so the test fails if either step
            // ends up with the other's reference.
            Assert.Equal("ReferencePotential OpenCircuitPotential",
                string.Join(" ", steps.Select(step => ((HSetpointParameter)((CommandHParameter)step.CommandParameters13["Setpoint"]).HParameter).RelativeTo)));
        }

        [Fact]
        public void TheFraEditorsLowestBandwidthOptionsSetTheirOwnBandwidth()
        {
            // Single requires the default potentiostatic FRA command to hold exactly one FIAScan
            // with exactly one FIAMeasurement.
            var fra = (IExecCommand)LanvaVan.Shared.ProcedureEditor.DefaultCommandFactory.DefaultFromFactory("FIAMeasPotentiostatic");
            var measurement = ((ICommand)fra).Commands.OfType<FIAScan>().Single().Commands.OfType<FIAMeasurement>().Single();
            var options = new[] { "LowestBandwidthHighStability", "LowestBandwidthHighSpeed", "LowestBandwidthUltraHighSpeed" };

            // Select is lazy, so string.Join runs each option in turn. A new view model over the
            // same command is created, applied, and LowestBandwidth is read right after that
            // Apply, so each value read belongs to its own option.
            var applied = options.Select(option =>
            {
                // As the editor's OK applies the option a radio button set.
                var viewModel = Activator.CreateInstance(Shared.GetType("LanvaVan.Shared.Editors.FraEditor.FraEditorViewModel", true), fra);
                viewModel.GetType().GetProperty(option).SetValue(viewModel, true);
                viewModel.GetType().GetMethod("Apply").Invoke(viewModel, null);
                return measurement.LowestBandwidth;
            });

            // The expected bandwidths are in the same order as the options.
            Assert.Equal("High_Stability High_Speed UltraHigh_Speed", string.Join(" ", applied));
        }

        [Fact]
        public void TheImagesTheContextualActionsPopupLoadsAreEmbedded()
        {
            // Collects the string literals passed to CreateImage in the popup's code-behind; a
            // call given a computed name would not match.
            var loaded = Regex.Matches(File.ReadAllText(SourceOf("ContextualActions/ContextualActionsPopup.xaml.cs")), @"CreateImage\(""([^""]+)""\)")
                .Cast<Match>().Select(m => m.Groups[1].Value).ToList();

            // Pinning the count at 8 means a call that stops matching the regex fails the test
            // instead of quietly shrinking the check.
            Assert.Equal(8, loaded.Count);
            // The names are compared as they stand with the manifest resource names, so each
            // CreateImage argument must be a full resource name.
            Assert.Empty(loaded.Except(Shared.GetManifestResourceNames()));
        }

        [Fact]
        public void TheImagesTheCircuitEditorsMenusLoadAreEmbedded()
        {
            // The circuit editor's drawing is a WPF control in its form, so the form does not open
            // without WPF; its designer's resources are read as the form reads them.
            var keys = Regex.Matches(File.ReadAllText(SourceOf("Analysis/EquivalentCircuitEditor/CircuitEditorForm.Designer.cs")), @"resources\.GetObject\(""([^""]+)""\)")
                .Cast<Match>().Select(m => m.Groups[1].Value).ToList();
            // The resource manager looks up the form's resources by its type, which is the same
            // lookup the designer code makes with resources.GetObject.
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(LanvaVan.Shared.Analysis.EquivalentCircuitEditor.CircuitEditorForm));

            // Four keys are expected, and each must load as a System.Drawing.Image; a missing key
            // returns null and fails IsAssignableFrom.
            Assert.Equal(4, keys.Count);
            Assert.All(keys, key => Assert.IsAssignableFrom<System.Drawing.Image>(resources.GetObject(key)));
        }
    }
}
