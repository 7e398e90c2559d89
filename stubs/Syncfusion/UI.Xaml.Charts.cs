// Stand-in for Syncfusion's WPF charts (no registry serves them): only the members this project uses.
using System.Windows.Controls;

namespace Syncfusion.UI.Xaml.Charts;

public class SfChart : Control
{
}

public class ChartLegend : Control
{
}

public class DateTimeAxis : Control
{
}

public class NumericalAxis : Control
{
}

public class FastLineBitmapSeries : Control
{
}

public class FastLineSeries : Control
{
}

public class LineSeries : Control
{
}

public class ScatterSeries : Control
{
}

public class HorizontalLineAnnotation : Control
{
}

public class VerticalLineAnnotation : Control
{
}
