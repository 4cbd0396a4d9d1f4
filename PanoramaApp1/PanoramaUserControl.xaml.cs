/*
 * Code-behind for a XAML user control; its constructor only loads the markup.
 */
using System.Windows.Controls;

namespace PanoramaApp1 {
    
    
    public partial class PanoramaUserControl : UserControl {
        
        public PanoramaUserControl() {
            InitializeComponent();
        }
    }
}
