/*
 * User control that shows a Patch, with two dependency properties so a parent view can bind the
 * patch and an IsEchotapperCompatible flag.
 */
using System.Windows.Controls;
using JalmeNo.Models;
using System.Windows;

namespace JalmeNo.Views
{
    public partial class PatchView : UserControl
    {
        public PatchView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Registered without metadata, so the default is null and no change callback runs.
        /// </summary>
        public static readonly DependencyProperty PatchProperty =
            DependencyProperty.Register("Patch", typeof(Patch), typeof(PatchView));
        public Patch Patch
        {
            get { return (Patch)GetValue(PatchProperty); }
            set { SetValue(PatchProperty, value); }
        }

        /// <summary>
        /// Without metadata, the flag defaults to false.
        /// </summary>
        public static readonly DependencyProperty IsEchotapperCompatibleProperty =
            DependencyProperty.Register("IsEchotapperCompatible", typeof(bool), typeof(PatchView));
        public bool IsEchotapperCompatible
        {
            get { return (bool)GetValue(IsEchotapperCompatibleProperty); }
            set { SetValue(IsEchotapperCompatibleProperty, value); }
        }
    }
}
