/*
 * Provides a modal picker that returns either a zip file path or a folder path. Two tab buttons
 * switch the mode, and each switch resets the displayed text and disables OK. Browse opens the
 * matching system dialog, stores the choice in selectedFileFolderpath and the text box, and then
 * re-checks whether OK can be enabled. OK sets DialogResult to true, while Cancel and the close
 * mark set it to false. Exceptions in the handlers are logged with className as a prefix rather
 * than thrown.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using VIManager.Common;
using Forms = System.Windows.Forms;
using System.IO;
using Microsoft.Win32;
using System.Windows.Media;

namespace MiviTix
{
    /// <summary>
    /// Interaction logic for CustomFileFolderSelection.xaml
    /// </summary>
    public partial class CustomFileFolderSelection : Window
    {
        /// <summary>
        /// Chooses which dialog btnBrows_Click opens; it starts false, so zip mode is the default.
        /// </summary>
        public bool isFolderTabSelected;
        /// <summary>
        /// Prefix for log messages from this class.
        /// </summary>
        public string className = "CustomFileFolderSelection.";
        /// <summary>
        /// Last path chosen by Browse in either mode; tab switches do not clear it.
        /// </summary>
        public string selectedFileFolderpath;

        public CustomFileFolderSelection()
        {
            InitializeComponent();
            isFolderTabSelected = false;
            // OK stays disabled until a path is chosen.
            btnOk.IsEnabled = false;
        }

        private void CloseMark_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Setting DialogResult makes ShowDialog return false to the caller.
            this.DialogResult = false;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Switches to zip mode: highlights this tab, relabels Browse and resets the text and OK,
        /// so a folder chosen earlier cannot be confirmed.
        /// </summary>
        private void btnZipFileSelection_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                btnZipFileSelection.Background = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFromString("#358CD8");
                btnFolderSelection.Background = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFromString("#32363F");
                isFolderTabSelected = false;
                btnBrows.Content = "Choose zip file";
                btnOk.IsEnabled = false;
                txtfilename.Text = "No file choosen";
            }
            catch (Exception ex)
            {
                Log.LogExp(ex, className + "->Browse folder and Zipfile custom popup->btnZipFileSelection_Click()-> Exception ->", true);
            }
        }

        /// <summary>
        /// Switches to folder mode with the same resets as the zip tab.
        /// </summary>
        private void btnFolderSelection_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                btnZipFileSelection.Background = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFromString("#32363F");
                btnFolderSelection.Background = (System.Windows.Media.Brush)new System.Windows.Media.BrushConverter().ConvertFromString("#358CD8");

                isFolderTabSelected = true;
                btnBrows.Content = "Choose file folder";
                btnOk.IsEnabled = false;
                txtfilename.Text = "No file choosen";
            }
            catch (Exception ex)
            {
                Log.LogExp(ex, className + "->Browse folder and Zipfile custom popup->btnFolderSelection_Click()-> Exception ->", true);
            }
        }

        private void btnBrows_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (isFolderTabSelected)
                {
                    Forms.FolderBrowserDialog folderDialog = new Forms.FolderBrowserDialog();
                    folderDialog.Description = "Select Folder";
                    // Only existing folders can be chosen.
                    folderDialog.ShowNewFolderButton = false;
                    if (folderDialog.ShowDialog() == Forms.DialogResult.OK)
                    {
                        // Sets the stored path and the displayed text in one chained assignment.
                        txtfilename.Text = selectedFileFolderpath = folderDialog.SelectedPath;
                        DirectoryInfo d = new DirectoryInfo(folderDialog.SelectedPath);
                        var files = d.GetFiles().Select(fileName => fileName.FullName).ToArray();
                    }
                }
                else
                {
                    OpenFileDialog open = new OpenFileDialog();
                    open.Multiselect = false;

                    open.Filter = "ZIP Files (*.zip)|*.zip";
                    open.FilterIndex = 0;
                    open.DefaultExt = "zip";
                    bool? result = open.ShowDialog();
                    if (result == true)
                    {
                        txtfilename.Text = selectedFileFolderpath = open.FileName;
                    }
                }
                // Called directly with null arguments to refresh OK after any dialog outcome; a
                // cancelled dialog keeps the earlier text.
                txtfilename_PreviewTextInput(null, null);
            }
            catch (Exception ex)
            {
                Log.LogExp(ex, className + "->Browse folder and Zipfile custom popup->btnBrows_Click()-> Exception ->", true);
            }

        }

        private void txtfilename_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Checks the displayed text, which a tab switch resets, so only a path chosen in the
            // current mode enables OK.
            if (string.IsNullOrWhiteSpace(txtfilename.Text) || txtfilename.Text == "No file choosen")
            {
                btnOk.IsEnabled = false;
            }
            else
            {
                btnOk.IsEnabled = true;
            }
        }

        private void customFileFolderSelection_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A left-button drag moves the window.
            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();

            }
        }
    }
}
