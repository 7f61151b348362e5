/*
 * A WPF dialog edits a tree of LevelViewModel objects, which the caller sets as its DataContext.
 * Most buttons act on the view model of the selected tree item or of the clicked button. Adding
 * goes through a popup: the add button opens it next to itself, and each choice in it inserts a
 * child into the nearest ancestor that holds recurrent steps, then closes it. OK sets DialogResult
 * only when no element in the logical tree reports a validation error, so the caller sees true
 * only after a valid close.
 */
using System.Windows;
using System.Windows.Controls;
using System.Linq;

namespace LanvaVan.Shared.Editors.ChronoMethodsEditor
{
    /// <summary>
    /// Interaction logic for ChronoMethodsEditor.xaml
    /// </summary>
    public partial class ChronoMethodsEditor : Window
    {
        public ChronoMethodsEditor()
        {
            this.InitializeComponent();

            // The caller assigns DataContext after the constructor returns, so it is read in
            // Loaded rather than here.
            this.Loaded += new RoutedEventHandler(ChronoMethodsEditor_Loaded);  
        }

        void ChronoMethodsEditor_Loaded(object sender, RoutedEventArgs e)
        {
           LevelViewModel viewModel = DataContext as LevelViewModel;
           if(viewModel != null && viewModel.IsHighspeed)
           {
               // FindResource throws if the key is missing, so HighspeedTitle must exist in the
               // window's resources.
               this.Title = (string)FindResource("HighspeedTitle");
           }

           // Starts with the first top-level item selected, so handlers that read
           // tree.SelectedItem begin from the root entry.
           if (tree.Items.Count > 0)
           {
               ((LevelViewModel)tree.Items[0]).IsSelected = true;
           }
        }

        void okButton_Click(object sender, RoutedEventArgs e)
        {
            // With an error the window stays open and DialogResult is left unset.
            if (!HasErrors(this))
            {
                this.DialogResult = true;
            }
        }

        void preButton_Click(object sender, RoutedEventArgs e)
        {
            // These buttons take the row's view model from their own DataContext; true means the
            // pre control here, and the post handler passes false.
            LevelViewModel viewModel = ((Button)sender).DataContext as LevelViewModel;
            if (viewModel != null)
            {
                viewModel.EditAutolabControl(this, true);
            }
        }

        void postButton_Click(object sender, RoutedEventArgs e)
        {
            LevelViewModel viewModel = ((Button)sender).DataContext as LevelViewModel;
            if (viewModel != null)
            {
                viewModel.EditAutolabControl(this, false);
            }
        }

        void addButton_Click(object sender, RoutedEventArgs e)
        {
            // Anchors the popup to the add button that was clicked.
            popup.PlacementTarget = (UIElement)sender;
            popup.IsOpen = true;
        }

        void stepButton_Click(object sender, RoutedEventArgs e)
        {
            // Falls back to the root view model when nothing is selected, then climbs through
            // Parent to the first ancestor, or itself, with IsRecurrentSteps. The loop needs such
            // a node on the path to the root.
            LevelViewModel target = (LevelViewModel)(tree.SelectedItem ?? DataContext);
            while (!target.IsRecurrentSteps)
            {
                target = target.Parent;
            }
            // The popup button's label text becomes the name of the new step.
            string name = ((Button)sender).Content.ToString();
            target.AddStep(name);
            popup.IsOpen = false;
        }

        void levelButton_Click(object sender, RoutedEventArgs e)
        {
            // Same target search as stepButton_Click; the label names the new level.
            LevelViewModel target = (LevelViewModel)(tree.SelectedItem ?? DataContext);
            while (!target.IsRecurrentSteps)
            {
                target = target.Parent;
            }
            string name = ((Button)sender).Content.ToString();
            target.AddLevel(name);
            popup.IsOpen = false;
        }

        void recurrentStepsButton_Click(object sender, RoutedEventArgs e)
        {
            // Same target search; adds a nested recurrent-steps block, which is itself a valid
            // target for later additions.
            LevelViewModel target = (LevelViewModel)(tree.SelectedItem ?? DataContext);
            while (!target.IsRecurrentSteps)
            {
                target = target.Parent;
            }
            string name = ((Button)sender).Content.ToString();
            target.AddRecurrentSteps(name);
            popup.IsOpen = false;
        }

        void recurrentStepsUnsampledButton_Click(object sender, RoutedEventArgs e)
        {
            // Same target search; adds the unsampled variant of recurrent steps.
            LevelViewModel target = (LevelViewModel)(tree.SelectedItem ?? DataContext);
            while (!target.IsRecurrentSteps)
            {
                target = target.Parent;
            }
            string name = ((Button)sender).Content.ToString();
            target.AddRecurrentStepsUnsampled(name);
            popup.IsOpen = false;
        }

        void removeButton_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the add handlers, these need a selection and do nothing when none exists.
            LevelViewModel selected = tree.SelectedItem as LevelViewModel;
            if (selected != null)
            {
                selected.RemoveFromParent();
            }
        }

        void duplicateButton_Click(object sender, RoutedEventArgs e)
        {
            LevelViewModel selected = tree.SelectedItem as LevelViewModel;
            if (selected != null)
            {
                selected.Duplicate();
            }
        }

        void upButton_Click(object sender, RoutedEventArgs e)
        {
            LevelViewModel selected = tree.SelectedItem as LevelViewModel;
            if (selected != null)
            {
                selected.MoveUp();
            }
        }

        void downButton_Click(object sender, RoutedEventArgs e)
        {
            LevelViewModel selected = tree.SelectedItem as LevelViewModel;
            if (selected != null)
            {
                selected.MoveDown();
            }
        }

        void highspeedSettingsButton_Click(object sender, RoutedEventArgs e)
        {
            LevelViewModel viewModel = ((Button)sender).DataContext as LevelViewModel;
            if (viewModel != null)
            {
                viewModel.EditHighspeedSettings();
            }
        }

        /// <summary>
        /// Depth-first search of the logical tree. Any stops at the first element with an error,
        /// and OfType skips children that are not dependency objects, such as plain string content.
        /// </summary>
        static bool HasErrors(DependencyObject element)
        {
            if (System.Windows.Controls.Validation.GetHasError(element))
                return true;

            return LogicalTreeHelper.GetChildren(element)
                .OfType<DependencyObject>()
                .Any(child => HasErrors(child));
        }
    }
}
