// Stand-in for the DevExpress WPF grid (no registry serves it), with only what ucBackupList uses:
// a GridControl shows the rows of ItemsSource in its GridColumns, through a plain WPF DataGrid.
using System.Collections;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/grid", "DevExpress.Xpf.Grid")]

namespace DevExpress.Xpf.Grid
{
    public enum AutoGenerateColumnsMode
    {
        None
    }

    public class TableView : DependencyObject
    {
        public bool ShowGroupPanel { get; set; } = true;
        public bool AllowEditing { get; set; } = true;
    }

    public class GridColumn : DependencyObject
    {
        public string FieldName { get; set; }
        public object Header { get; set; }
        /// <summary>Null: as the grid's view allows.</summary>
        public bool? AllowEditing { get; set; }
        public DataTemplate CellTemplate { get; set; }
    }

    public class GridControl : ContentControl
    {
        private readonly DataGrid grid = new DataGrid { AutoGenerateColumns = false, CanUserAddRows = false, CanUserDeleteRows = false };

        public GridControl()
        {
            Content = grid;
            // A click anywhere in a row, a cell's button too, selects that row.
            grid.PreviewMouseLeftButtonDown += (sender, e) =>
            {
                if (ItemsControl.ContainerFromElement(grid, e.OriginalSource as DependencyObject) is DataGridRow row)
                    grid.SelectedItem = row.Item;
            };
        }

        public AutoGenerateColumnsMode AutoGenerateColumns { get; set; }
        public ObservableCollection<GridColumn> Columns { get; } = new ObservableCollection<GridColumn>();
        public TableView View { get; set; } = new TableView();

        public IEnumerable ItemsSource
        {
            get => grid.ItemsSource;
            set
            {
                if (grid.Columns.Count == 0 && value != null)
                    AddColumns(value.Cast<object>().FirstOrDefault());
                grid.ItemsSource = value;
            }
        }

        public object SelectedItem
        {
            get => grid.SelectedItem;
            set => grid.SelectedItem = value;
        }

        /// <summary>A check box for a bool field, a template where one is given, else text.</summary>
        private void AddColumns(object row)
        {
            foreach (var column in Columns)
            {
                bool readOnly = !(column.AllowEditing ?? View.AllowEditing);
                DataGridColumn shown;
                if (column.CellTemplate != null)
                    shown = new DataGridTemplateColumn { CellTemplate = column.CellTemplate };
                else
                {
                    var binding = new Binding(column.FieldName) { Mode = readOnly ? BindingMode.OneWay : BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
                    shown = row?.GetType().GetProperty(column.FieldName)?.PropertyType == typeof(bool)
                        ? new DataGridCheckBoxColumn { Binding = binding }
                        : (DataGridColumn)new DataGridTextColumn { Binding = binding };
                }
                shown.Header = column.Header;
                shown.IsReadOnly = readOnly;
                grid.Columns.Add(shown);
            }
        }
    }
}
