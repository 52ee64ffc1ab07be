/*
 * Turns a DataTable into a table-like list inside the ListBox named listBox. MakeRow clears the
 * list and adds one header Grid and then one Grid per data row. Each Grid has a single 25-pixel
 * row with matching column widths. Cells from column 2 onward keep, in their Tag, the display name
 * looked up in dicColumn, and values containing commas become ComboBoxes. A caller takes a
 * selected row Grid from SelectedItem and passes it to MakeDicValue, which reads the cells back
 * through GetColumnControl into a dictionary of display name to value.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using System.Data;

namespace Galrarix.B.Offline.Plgin
{
    /// <summary>
    /// 自定义Grid控件...
    /// </summary>
    public partial class ucCustomGrid : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML markup that supplies the listBox field used by the
        /// other members.
        /// </summary>
        public ucCustomGrid()
        {
            InitializeComponent();
        }


        /// <summary>
        /// Grid控件生成方法...
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="dicColumn"></param>
        public void MakeRow(DataTable dt, Dictionary<string, string> dicColumn)
        {
            // Clearing first makes each call replace the earlier table instead of appending to it.
            listBox.Items.Clear();

            // The header is added before the data rows so that it is always item 0, which
            // SelectedItem depends on.
            MakeGridTile(dt, dicColumn);
            MakeGridData(dt, dicColumn);
        }

        /// <summary>
        /// 生成表头的方法...
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="dicColumn"></param>
        private void MakeGridTile(DataTable dt,Dictionary<string,string> dicColumn)
        {
            Grid mainGrid = new Grid();
            #region 设置列宽
            int int_ColumnCount = dt.Columns.Count;
            for (int i = 0; i < int_ColumnCount; i++)
            {
                ColumnDefinition tempColumn = new ColumnDefinition();
                if (i == 0)
                {
                    // Column 0 gets zero width, so it takes part in layout but is not visible; for
                    // 4 columns the widths are 0, 100, 100, 100, the same as in every data row, so
                    // the cells line up.
                    tempColumn.Width = new GridLength(0);
                }
                else
                {
                    tempColumn.Width = new GridLength(100);
                }
                mainGrid.ColumnDefinitions.Add(tempColumn);
            }
            #endregion

            #region 设置列高...
            RowDefinition tempRow = new RowDefinition();
            tempRow.Height = new GridLength(25);
            mainGrid.RowDefinitions.Add(tempRow);
            #endregion

            #region 设置列头...
            for (int i = 0; i < dt.Columns.Count; i++)
            {
                DataColumn tempColumn = dt.Columns[i];

                Border tempBorder = new Border();
                tempBorder.BorderBrush = new SolidColorBrush(Color.FromRgb(213, 213, 213));
                if (i == dt.Columns.Count - 1)
                {
                    tempBorder.BorderThickness = new Thickness(1, 1, 1, 1);
                }
                else
                {
                    // Only the last cell draws a right edge, so neighbouring cells share one
                    // 1-pixel line instead of showing a double border.
                    tempBorder.BorderThickness = new Thickness(1, 1, 0, 1);
                }

                TextBlock tempTextBlock = new TextBlock();
                if (tempColumn.ColumnName == "column0")
                {
                    tempTextBlock.Text = "";
                }
                else if (tempColumn.ColumnName == "SkuName")
                {
                    tempTextBlock.Text = "型号";
                }
                else
                {
                    // Any column other than column0 and SkuName must be a key in dicColumn, or the
                    // indexer throws KeyNotFoundException.
                    tempTextBlock.Text = dicColumn[tempColumn.ColumnName];
                }
                tempTextBlock.TextWrapping = TextWrapping.Wrap;

                tempBorder.Child = tempTextBlock;

                mainGrid.Children.Add(tempBorder);

                Grid.SetColumn(tempBorder, i);
                Grid.SetRow(tempBorder, 0);
            }
            #endregion

            listBox.Items.Add(mainGrid);
           
        }

        /// <summary>
        /// 生成表数据的方法...
        /// </summary>
        /// <param name="dt"></param>
        /// <param name="dicColumn"></param>
        private void MakeGridData(DataTable dt, Dictionary<string, string> dicColumn)
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                Grid gridData = new Grid();

                #region 设置列宽
                int int_ColumnCount = dt.Columns.Count;
                for (int j = 0; j < int_ColumnCount; j++)
                {
                    ColumnDefinition tempColumn = new ColumnDefinition();
                    if (j == 0)
                    {
                        tempColumn.Width = new GridLength(0);
                    }
                    else
                    {
                        tempColumn.Width = new GridLength(100);
                    }
                    gridData.ColumnDefinitions.Add(tempColumn);
                }
                #endregion

                #region 设置列高...
                RowDefinition tempRow = new RowDefinition();
                tempRow.Height = new GridLength(25);
                gridData.RowDefinitions.Add(tempRow);
                #endregion

                #region 设置列头...
                for (int j = 0; j < dt.Columns.Count; j++)
                {
                    Border tempBorder = new Border();
                    tempBorder.BorderBrush = new SolidColorBrush(Color.FromRgb(213, 213, 213));

                    if (j == dt.Columns.Count - 1)
                    {
                        tempBorder.BorderThickness = new Thickness(1, 1, 1, 1);
                    }
                    else
                    {
                        tempBorder.BorderThickness = new Thickness(1, 1, 0, 1);
                    }
                    // Every value is turned into text and split on commas, so a value without a
                    // comma gives a one-element array.
                    string str = dt.Rows[i][j].ToString();
                    string[] strArr = str.Split(',');
                    // Only columns from index 2 whose text splits into more than one part get a
                    // ComboBox; for example, "a,b" gives items "a" and "b" with "a" selected,
                    // while "a", or any value in columns 0 and 1, stays a TextBlock.
                    if (j > 1 && strArr.Length > 1)
                    {
                        ComboBox tempComboBox = new ComboBox();
                        foreach (string temp in strArr)
                        {
                            tempComboBox.Items.Add(temp);
                        }
                        tempComboBox.SelectedIndex = 0;
                        tempComboBox.Margin = new Thickness(3);
                        tempBorder.Child = tempComboBox;
                        // MakeDicValue uses this Tag as the dictionary key for the cell.
                        tempComboBox.Tag = dicColumn[dt.Columns[j].ColumnName];
                    }
                    else
                    {
                        #region 数据单元格...
                        TextBlock tempTextBlock = new TextBlock();
                        tempTextBlock.Text = str;
                        tempBorder.Child = tempTextBlock;
                        // Columns 0 and 1 get no Tag, which matches MakeDicValue starting its loop
                        // at column 2.
                        if (j > 1)
                        {
                            tempTextBlock.Tag = dicColumn[dt.Columns[j].ColumnName];
                        }
                        #endregion
                    }

                    gridData.Children.Add(tempBorder);


                    Grid.SetColumn(tempBorder, j);
                    Grid.SetRow(tempBorder, i);
                }
                #endregion

                // Each data row is a separate ListBox item, so selecting an item selects one whole
                // row Grid.
                listBox.Items.Add(gridData);
            }

        }



        public object SelectedItem
        {
            get
            {
                // Index 0 is the header Grid, so selecting it returns null; otherwise the row Grid
                // is returned as an object, which callers cast to Grid.
                if (this.listBox.SelectedIndex == 0)
                {
                    return null;
                }
                return this.listBox.SelectedItem;
            }
        }

        /// <summary>
        /// Returns the content of the first Border child placed in the given column, which is a
        /// TextBlock or ComboBox as built by MakeGridData. It returns null when no child is in that
        /// column or that child is not a Border.
        /// </summary>
        public UIElement GetColumnControl(Grid g, int columnIndex)
        {
            for (int i = 0; i < g.Children.Count; i++)
            {
                int int_row = (int)g.Children[i].GetValue(Grid.RowProperty);
                int int_column = (int)g.Children[i].GetValue(Grid.ColumnProperty);
                if (columnIndex == int_column)
                {
                    Border br = g.Children[i] as Border;
                    if(br != null)
                    {
                        return br.Child;
                    }
                }
            }
            return null;
        }

        public Dictionary<string, string> MakeDicValue(Grid g)
        {
            Dictionary<string, string> dicResult = new Dictionary<string, string>();

            int ColumnCount = g.ColumnDefinitions.Count;

            // Starts at 2 because only those cells have a Tag; header cells have no Tag, so only
            // data rows such as the one SelectedItem returns should be passed in.
            for (int i = 2; i < ColumnCount; i++)
            {
                UIElement ue = this.GetColumnControl(g, i);

                TextBlock tb = ue as TextBlock;
                ComboBox cb = ue as ComboBox;
                if (tb != null)
                {
                    // TextBlock text is trimmed; Add throws ArgumentException if two columns map
                    // to the same display name.
                    dicResult.Add(tb.Tag.ToString(), tb.Text.Trim());
                }
                if (cb != null)
                {
                    // A ComboBox gives its selected item, which is the first comma-separated part
                    // unless the user has chosen another.
                    dicResult.Add(cb.Tag.ToString(), cb.SelectedItem.ToString());
                }
            }

            return dicResult;
        }
    }
}
