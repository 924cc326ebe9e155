// Stand-in for Syncfusion's SfDataGrid (a licensed package no registry here serves): rows from
// ItemsSource, read through each column's MappingName; styling is kept for a renderer to use.
using System.Collections;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Syncfusion.SfDataGrid.XForms
{
    public enum ColumnSizer
    {
        None,
        Star
    }

    public enum GridLinesVisibility
    {
        None,
        Horizontal,
        Vertical,
        Both
    }

    public class GridColumn
    {
        public string HeaderText { get; set; }
        public string MappingName { get; set; }
    }

    public class GridTextColumn : GridColumn
    {
    }

    public class DataGridStyle
    {
        public virtual GridLinesVisibility GetGridLinesVisibility()
        {
            return GridLinesVisibility.Horizontal;
        }

        public virtual Color GetAlternatingRowBackgroundColor()
        {
            return Color.White;
        }

        public virtual Color GetResizingIndicatorColor()
        {
            return Color.Gray;
        }

        public virtual Color GetHeaderBorderColor()
        {
            return Color.Gray;
        }
    }

    /// <summary>
    /// Nothing here draws rows or columns, and ItemsSource is a plain property, whereas
    /// Syncfusion's grid renders the rows and makes ItemsSource bindable.
    /// </summary>
    public class SfDataGrid : View
    {
        public IEnumerable ItemsSource { get; set; }
        public ObservableCollection<GridColumn> Columns { get; } = new ObservableCollection<GridColumn>();
        public bool AutoGenerateColumns { get; set; } = true;
        public ColumnSizer ColumnSizer { get; set; }
        public DataGridStyle GridStyle { get; set; } = new DataGridStyle();
    }
}
