// Stand-in for Syncfusion's WPF tools controls (no registry serves them): only the members this project uses.
using System.Windows.Controls;

namespace Syncfusion.Windows.Tools.Controls;

public class ComboBoxAdv : ComboBox
{
}
