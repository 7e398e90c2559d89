/*
 * Code-behind for a WPF dialog that edits method settings around a view model, and it hides itself
 * on close so one instance can be shown again and again. Each showing reapplies the theme if it
 * changed, reloads the sample pattern list through the view model's command, and then opens
 * modally. The sample pattern grid gets rows inserted after the selection, deleted after a Yes/No
 * prompt, and its view refreshed after edits, because its plain list source does not notify. A
 * sample name box draws autocomplete suggestions from the view model's EvteRia data context, and
 * it can add a suggestion on lost focus or remove one with the Delete key.
 */
using Syncfusion.Data.Extensions;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.Windows.Controls.Input;
using Syncfusion.Windows.PropertyGrid;
using Syncfusion.Windows.Shared;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using EvteRia.ViewModel;
using WelmeTia.Devices.EvteRia;
using WelmeTia.Devices.EvteRia.Repository;

namespace EvteRia.Views
{
    public partial class EPA_MethodSettingsView : BaseView
    {
        public EPA_MethodSettingsView(EPA_MethodSettingsViewModel viewModel)
        {
            // The view model is assigned before InitializeComponent, so XAML bindings resolve
            // against it as soon as they are created.
            this.DataContext = viewModel;
            this.InitializeComponent();
            // Commands for the sample name box: one refilters suggestions on typed input, the
            // other selects the box's text when it loads.
            PreviewTextInputCommand = new DelegateCommand<TextCompositionEventArgs>(PreviewTextInputExecute);
            LoadedCommand = new DelegateCommand<RoutedEventArgs>(LoadedExecute);
        }

        #region Interfaces

        /// <summary>
        /// Null when the DataContext is not the expected view model or has no EvteRia context;
        /// callers have to handle that.
        /// </summary>
        private IDataContextEvteRia DataContextEvteRia => (DataContext as EPA_MethodSettingsViewModel)?.CurrentEvteRiaDataContext;

        public void ShowAndEditMethod(string currentTheme, out string extraInformation)
        {
            extraInformation = string.Empty;

            // The stored theme is compared before it is overwritten, so themeChanged reflects the
            // caller's new value.
            var themeChanged = !this.CurrentTheme.Equals(currentTheme);

            this.CurrentTheme = currentTheme;

            // To avoid Syncfusion Bugs:  https://www.syncfusion.com/forums/161994/custom-theme-of-syncfusion-controls-still-cannot-work-in-wpf
            if (this.IsLoaded && themeChanged)
            {
                // Only an already loaded window is re-themed here; before the first load, OnLoaded
                // applies CurrentTheme instead, so the theme is still applied in both cases.
                SwitchTheme(this.CurrentTheme);
            }

            // The list refresh and the change notification are raised before ShowDialog, so the
            // dialog opens with current data.
            RefreshSamplePatternList();
            OnPropertyChanged("AutoCompleteEntries");
            ShowDialog();
        }

        #endregion

        #region Events
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            SwitchTheme(this.CurrentTheme);
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            // Unless the application is exiting, closing is cancelled and the window only hides,
            // which keeps this instance usable for the next ShowAndEditMethod call.
            if (!this.IsExitAppClosing)
            {
                e.Cancel = true;
                Hide();
            }
        }

        private void InsertASamplePatternRow()
        {
            int rowIndex = sfDataGridSamplePatternList.SelectedIndex;
            // Only a List<SamplePatternItem> source is handled; any other ItemsSource type leaves
            // the grid unchanged.
            if (sfDataGridSamplePatternList.ItemsSource is List<SamplePatternItem> samplePatternItemList)
            {
                // The new row goes right after the selected one, e.g. selected index 2 gives 3;
                // with no selection (-1) it is appended, e.g. at index 5 in a 5-item list.
                int newRowIndex = rowIndex < 0 ? samplePatternItemList.Count : rowIndex + 1;
                SamplePatternItem newRowItem = SamplePatternItem.Create();
                // If Create returns null, nothing is inserted and no refresh happens.
                if (newRowItem != null)
                {
                    samplePatternItemList.Insert(newRowIndex, newRowItem);
                    RefreshSamplePatternDataGrid();
                }
            }
        }

        /// <summary>
        /// Shared by the context menu, which passes a null e, and the grid's RecordDeleting, which
        /// passes its args so that a No answer cancels the grid's own deletion.
        /// </summary>
        private void DeleteSamplePatternRows(List<object> selectedList, RecordDeletingEventArgs e)
        {
            if (selectedList != null)
            {
                var warningMessageString = "Are you sure to delete selected sample patterns?";
                var warningCaptionString = "Confirm to Delete";
                if (System.Windows.MessageBox.Show(warningMessageString, warningCaptionString, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question, System.Windows.MessageBoxResult.No) == System.Windows.MessageBoxResult.Yes)
                {
                    if (sfDataGridSamplePatternList.ItemsSource is List<SamplePatternItem> samplePatternItemList)
                    {
                        foreach (var selected in selectedList)
                        {
                            samplePatternItemList.Remove((SamplePatternItem)selected);
                        }
                    }
                    // Refresh is needed because removing from a plain List raises no change
                    // notification for the grid.
                    RefreshSamplePatternDataGrid();
                }
                else
                {
                    if (e != null)
                        e.Cancel = true;
                }
            }
        }

        private void InsertSamplePatternRowMenuItem_Click(object sender, RoutedEventArgs e)
        {
            InsertASamplePatternRow();
        }

        private void DeleteSamplePatternRowsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            // The selection is copied into a separate list so the deletion works on a snapshot
            // rather than the grid's live SelectedItems.
            var selectedList = new List<object>();
            selectedList.AddRange(sfDataGridSamplePatternList.SelectedItems);
            DeleteSamplePatternRows(selectedList, null);
        }

        private void SfDataGrid_ItemsSourceChanged(object sender, GridItemsSourceChangedEventArgs e)
        {
            RefreshDataGrid(sender);
        }

        private void SfDataGrid_AutoGeneratingColumn(object sender, AutoGeneratingColumnArgs e)
        {
            //Cancel the column which you don't want to show.
            e.Cancel = true;
        }

        private void SfDataGrid_RecordDeleting(object sender, RecordDeletingEventArgs e)
        {
            var warningMessageString = "Are you sure to delete the current selected row(s)?";
            var warningCaptionString = "Delete current row(s)";
            // No is the default button, and only an explicit No cancels the deletion.
            if (System.Windows.MessageBox.Show(warningMessageString, warningCaptionString, System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question, System.Windows.MessageBoxResult.No) == System.Windows.MessageBoxResult.No)
            {
                e.Cancel = true;
            }
        }

        private void SfDataGrid_RecordDeleted(object sender, RecordDeletedEventArgs e)
        {
            RefreshDataGrid(sender);
        }

        private void SfDataGrid_CurrentCellEndEdit(object sender, CurrentCellEndEditEventArgs e)
        {
            RefreshDataGrid(sender);
        }

        private void SfDataGrid_ResizingColumns(object sender, ResizingColumnsEventArgs e)
        {
            RefreshDataGrid(sender);
        }

        protected void RefreshDataGrid(object sender)
        {
            // One handler serves several grids by refreshing whichever grid raised the event.
            if (sender is SfDataGrid sfDataGrid)
            {
                sfDataGrid.View.Refresh();
            }
        }

        #endregion

        #region SamplePattern Control
        private void sfDataGridSamplePatternList_KeyDown(object sender, KeyEventArgs e)
        {
            // Any key except Enter opens the current cell for editing when it is not already
            // editing, so typing goes straight into the cell.
            if (sender is SfDataGrid sfDataGrid && (e.Key != Key.Enter) && !sfDataGrid.SelectionController.CurrentCellManager.CurrentCell.IsEditing)
            {
                sfDataGrid.SelectionController.CurrentCellManager.BeginEdit();
            }
        }

        private void sfDataGridSamplePatternList_RecordDeleting(object sender, RecordDeletingEventArgs e)
        {
            DeleteSamplePatternRows(e.Items, e);
        }

        private void sfDataGridSamplePatternList_CurrentCellEndEdit(object sender, CurrentCellEndEditEventArgs e)
        {
            RefreshSamplePatternDataGrid();
        }

        private void RefreshSamplePatternDataGrid()
        {
            // The grid's View can be null before the grid has built it, hence the null check.
            sfDataGridSamplePatternList.View?.Refresh();
        }

        private void RefreshSamplePatternList()
        {
            // The view model's command runs only when the DataContext is that view model and the
            // command exists.
            if (this.DataContext is EPA_MethodSettingsViewModel viewModel
                                && viewModel.RefreshSamplePatternListCommand is ICommand RefreshSamplePatternListCommand)
            {
                RefreshSamplePatternListCommand.Execute(null);
            }
        }

        private void SfTextBoxExt_SamplePosition_GotFocus(object sender, RoutedEventArgs e)
        {
            if (sender is SfTextBoxExt sfTextBoxExt)
            {
                sfTextBoxExt.SelectAll();
            }
        }

        #endregion
        #region Method Settings Notes
        public DelegateCommand<TextCompositionEventArgs> PreviewTextInputCommand { get; }
        public DelegateCommand<RoutedEventArgs> LoadedCommand { get; }

        private void PreviewTextInputExecute(TextCompositionEventArgs parameter)
        {
            // TextCompositionEventArgs.Text holds only the newly typed characters, so the filter
            // uses the latest input; whitespace-only input keeps the previous suggestions.
            var filterText = parameter.Text.Trim();
            if (!string.IsNullOrWhiteSpace(filterText))
            {
                AutoCompleteEntries = GetSampleNameByFilter(filterText);
            }
        }

        /// <summary>
        /// Case-insensitive substring match, e.g. filter "blk" matches "Method BLK 1". Returns null
        /// when there is no EvteRia data context.
        /// </summary>
        private ObservableCollection<AutoCompleteEntry> GetSampleNameByFilter(string filter)
        {
            var currentContext = DataContextEvteRia;
            if (currentContext == null) return null;
            return currentContext.AutocompleteEntries.Where(x => x.Entry.ToLowerInvariant().Contains(filter.ToLowerInvariant()))
                                        .ToObservableCollection();
        }

        private void LoadedExecute(RoutedEventArgs parameter)
        {
            ((SfTextBoxExt)parameter.OriginalSource).SelectAll();
        }

        private void OnSampleNameLostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            // Blank text is ignored; otherwise the trimmed name is handed to the data context's
            // store.
            if (sender is SfTextBoxExt sampleNameTextBox && !string.IsNullOrWhiteSpace(sampleNameTextBox.Text))
            {
                var entry = sampleNameTextBox.Text.Trim();
                AddAutoCompleteEntry(entry);
            }
        }

        /// <summary>
        /// Backing storage for AutoCompleteEntries; the public setter raises the change
        /// notification that the view binds to.
        /// </summary>
        private ObservableCollection<AutoCompleteEntry> _AutoCompleteEntries { get; set; }
        public ObservableCollection<AutoCompleteEntry> AutoCompleteEntries
        {
            get => _AutoCompleteEntries;
            set
            {
                _AutoCompleteEntries = value;
                OnPropertyChanged("AutoCompleteEntries");
            }
        }

        protected void AddAutoCompleteEntry(string entry)
        {
            DataContextEvteRia?.AddNewAutocompleteEntry(entry);
        }

        /// <summary>
        /// False when there is no EvteRia data context or the store reports that nothing was
        /// deleted.
        /// </summary>
        protected bool DeleteAutoCompleteEntry(string entry)
        {
            return DataContextEvteRia != null && DataContextEvteRia.DeleteAutocompleteEntry(entry);
        }

        private void sfTextBoxExtSampleName_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (sender is SfTextBoxExt textBox)
            {
                // The template is applied first so that FindName can locate PART_Popup even if the
                // box has not rendered yet.
                textBox.ApplyTemplate();
                if (textBox.Template.FindName("PART_Popup", textBox) is Popup autoCompletePopup)
                {
                    if (e.Key == Key.Delete && autoCompletePopup != null && autoCompletePopup.IsOpen)
                    {
                        // Deferred at Input priority so that the suggestion box's selected item is
                        // read after the current key input has been processed.
                        Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
                        {
                            SuggestionBox autoCompleteSuggestionBox = FindChild<SuggestionBox>(autoCompletePopup.Child, "PART_SuggestionBox");
                            if (autoCompleteSuggestionBox?.SelectedItem is AutoCompleteEntry entry
                                 && DeleteAutoCompleteEntry(entry.Entry))
                            {
                                // Only after the store confirms the deletion are the box cleared
                                // and the popup closed.
                                textBox.Text = string.Empty;
                                autoCompletePopup.IsOpen = false;
                                e.Handled = true;
                            }
                        }));
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first search of the visual tree; a child matches only if it is a T and also a
        /// SuggestionBox whose Name equals childName, e.g. "PART_SuggestionBox".
        /// </summary>
        public static T FindChild<T>(DependencyObject parent, string childName)
            where T : DependencyObject
        {
            if (parent == null) return null;

            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T frameworkElement)
                {
                    if (child is SuggestionBox suggestionBox && suggestionBox?.Name == childName)
                    {
                        return frameworkElement;
                    }
                }
                // Every child is searched recursively, including a T whose name did not match, and
                // the first match found is returned.
                var foundChild = FindChild<T>(child, childName);
                if (foundChild != null)
                    return foundChild;
            }
            return null;
        }
        private void propertyGridForMethod_QCSettings_AutoGeneratingPropertyGridItem(object sender, AutoGeneratingPropertyGridItemEventArgs e)
        {
            // If OriginalSource is not a PropertyItem, an empty display name is passed on to the
            // hide check.
            string propertyItemDisplayName = string.Empty;

            if (e.OriginalSource is PropertyItem propertyItem)
            {
                propertyItemDisplayName = propertyItem.DisplayName;
            }

            if (sender is PropertyGrid propertyGrid)
            {
                if (propertyGrid.SelectedObject is OldQC_Settings oldQC_Settings)
                {
                    // The selected settings object decides, by display name, which generated items
                    // are dropped from the property grid.
                    e.Cancel = oldQC_Settings.NeedsToHideThisProperty(propertyItemDisplayName);
                }
            }
        }
        #endregion
    }
}
