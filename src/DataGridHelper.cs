/*
 * Extension methods that find the WPF containers behind a DataGrid's rows and cells, by index or
 * by selection. GetCell by index gets the row through GetRow. It then searches the row's visual
 * tree with GetVisualChild for its cells presenter. Both methods handle virtualization the same
 * way: when the container has not been created yet, they scroll the target into view and try once
 * more.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Microsoft.Win32;

namespace galmeTec
{
    public static class DataGridHelper
    {
        /// <summary>
        /// Depth-first search that tests each child before its own subtree, so the first match in
        /// child order wins; it returns null when no descendant is a T.
        /// </summary>
        public static T GetVisualChild<T>(Visual parent) where T : Visual
        {
            T child = default(T);

            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                {
                    child = GetVisualChild<T>(v);
                }
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }

        public static DataGridCell GetCell(this DataGrid grid, DataGridRow row, int column)
           {
              if (row != null)
              {
                 DataGridCellsPresenter presenter = GetVisualChild<DataGridCellsPresenter>(row);

                 // A null presenter means the row's cells have not been generated yet; scrolling
                 // that column into view creates them before the second lookup.
                 if (presenter == null)
                 {
                    grid.ScrollIntoView(row, grid.Columns[column]);
                    presenter = GetVisualChild<DataGridCellsPresenter>(row);
                 }

                 DataGridCell cell = (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
                 return cell;
              }
              return null;
           }

        public static DataGridCell GetCell(this DataGrid grid, int row, int column)
        {
            DataGridRow rowContainer = GetRow(grid, row);
            return GetCell(grid, rowContainer, column);
        }

        public static DataGridRow GetRow(this DataGrid grid, int index)
        {
            DataGridRow row = (DataGridRow)grid.ItemContainerGenerator.ContainerFromIndex(index);
            if (row == null)
            {
                // May be virtualized, bring into view and try again.
                grid.UpdateLayout();
                // ScrollIntoView takes the item rather than the index, so the item is looked up in
                // Items first.
                grid.ScrollIntoView(grid.Items[index]);
                row = (DataGridRow)grid.ItemContainerGenerator.ContainerFromIndex(index);
            }
            return row;
        }

        public static DataGridRow GetSelectedRow(this DataGrid grid)
        {
            // Returns null when the selected item has no generated row container.
            return (DataGridRow)grid.ItemContainerGenerator.ContainerFromItem(grid.SelectedItem);
        }



    }
}
