/*
 * Makes a WPF element, or every element that uses a given Style, draggable with a semi-transparent
 * copy that follows the cursor in a borderless topmost window. A left-button press records the
 * press point, the cursor's screen position and the offset inside the element. Moving past the
 * system minimum drag distance calls StartDrag, which picks one effect from Ctrl and Shift, builds
 * the copy window and runs the blocking DoDragDrop loop. During that loop each query-continue
 * event moves the window to the cursor. Afterwards the window is closed, handlers are removed and
 * the flags are reset, and each method shows its own exceptions in a message box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Galrarix.Wpf.Utility;

namespace Galrarix.Wpf.Utility
{
    /// <summary>
    /// 填坑加载窗体原始布局
    /// 更新位置边框发白问题
    /// 优化拖动位置效果，按住原始鼠标位置方便整体拖动
    /// 解决拖动bug，解决下载监控列表鼠标移动会显示边框，单击空白处边框消失
    /// 拖拽特效统一功能
    /// </summary>
    public class CustomDragDropHelper : DependencyObject
    {
        #region 字段
        /// <summary>
        /// Element last pressed; with the Style constructor one helper serves all styled elements,
        /// so each press replaces it. DoDragDrop and the feedback handlers run on this element.
        /// </summary>
        UIElement _dragSource;
        bool _isDragging;
        /// <summary>
        /// Position relative to the root, set on each press and compared with later move positions
        /// in the same space.
        /// </summary>
        Point _startPoint;
        /// <summary>
        /// Copy window shown during a drag; it is null when none is open, and sb_Completed closes
        /// it and sets it back to null.
        /// </summary>
        Window _dragdropWindow;

        /// <summary>
        /// 是否虚拟拖拽，为false时判定为真拖拽
        /// </summary>
        private bool? _IsVirtualDrop;
        /// <summary>
        /// 放弃拖拽
        /// </summary>
        protected bool _mouseLeftScope;
        private Color colorBackTransparent;

        /// <summary>
        /// Defaults to Copy and Move, so GetDragDropEffects picks Link only after callers add it
        /// here.
        /// </summary>
        protected DragDropEffects _allowedEffects = DragDropEffects.Copy | DragDropEffects.Move;

        DragDropEffects _effects;
        DragDropEffects _resultEffects;
        IDataObject _data;
        /// <summary>
        /// 添加拖拽标识为防止误操作
        /// </summary>
        private bool _canDrag = true;

        /// <summary>
        /// 记录位置
        /// </summary>
        private Point _pointClickInTheHost;

        /// <summary>
        /// 屏幕位置
        /// </summary>
        private PeHostWin32.POINT _pScene;
        #endregion

        #region 构造函数
        /// <summary>
        /// Wires the preview mouse handlers directly to one element, which is also the first drag
        /// source.
        /// </summary>
        public CustomDragDropHelper(UIElement source)
        {
            try
            {
                _dragSource = source;
                WireEvents(source);
                colorBackTransparent = new Color();
                colorBackTransparent.A = 0x01;
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.ToString());
            }
        }

        /// <summary>
        /// 构造函数(DataGrid,ListBox,ListView的情况下，需要使用DataGrid.RowStyle,ListBox.ItemContainerStyle等)
        /// </summary>
        /// <param name="style"></param>
        /// 	<code>
        /// 	<ListBox Grid.Row="0"  AllowDrop="True" ItemsSource="{Binding SamplingCategoryList}" SelectedValue="{Binding SelectedSamplingCategory}" x:Name="SamplingList" Grid.Column="1"
        ///	VerticalAlignment="Stretch" HorizontalAlignment="Stretch" SelectedValuePath="ID" DisplayMemberPath="TermName">
        ///		<ListBox.ItemContainerStyle>
        ///			<Style>
        ///				 <Style.Resources>
        ///					<helper:CustomDragDropHelper x:Key="dragDropHelperForCheckTermPlan" Style="{StaticResource {x:Type ListBoxItem}}" />
        ///				</Style.Resources>
        ///			</Style>
        ///		</ListBox.ItemContainerStyle>
        ///	</ListBox></code>
        public CustomDragDropHelper(Style style)
        {
            try
            {
                // Setters can only be added before the style is sealed on first use; otherwise the
                // exception goes to the message box and nothing is wired.
                style.Setters.Add(new Setter(UIElement.AllowDropProperty, true));
                style.Setters.Add(new EventSetter(UIElement.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(DragSource_PreviewMouseLeftButtonDown)));
                style.Setters.Add(new EventSetter(UIElement.PreviewMouseMoveEvent, new MouseEventHandler(DragSource_PreviewMouseMove)));
                colorBackTransparent = new Color();
                colorBackTransparent.A = 0x01;
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.ToString());
            }
        }

        #endregion

        #region 事件绑定
        /// <summary>
        /// 配置拖动元素和拖动事件
        /// </summary>
        /// <param name="uie"></param>
        void WireEvents(UIElement uie)
        {
            try
            {
                // A null element leaves the helper unwired, with no error shown.
                if (uie != null)
                {
                    uie.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(DragSource_PreviewMouseLeftButtonDown);
                    uie.PreviewMouseMove += new MouseEventHandler(DragSource_PreviewMouseMove);
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.ToString());
            }
        }

        /// <summary>
        /// 鼠标左键按下事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void DragSource_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (sender == null || e == null)
                {
                    return;
                }

                // Taking the sender here is what lets one style-based helper drag whichever
                // element was pressed.
                _dragSource = (UIElement)sender;
                _startPoint = e.GetPosition(null);
                // Records the click offset inside the element, which UpdateWindowLocation
                // subtracts so the grabbed point stays under the cursor.
                fe_MouseLeftButtonDown(_dragSource, e);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.ToString());
            }
        }

        /// <summary>
        /// 鼠标移动事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void DragSource_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (sender == null || e == null)
                {
                    return;
                }

                // Starts only while the left button is held and no drag is running, so moves
                // during a drag are ignored.
                if (e.LeftButton == MouseButtonState.Pressed && !IsDragging)
                {
                    Point position = e.GetPosition(null);
                    // Example: with a horizontal minimum of 4, a press at (100,50) followed by a
                    // move to (103,50) does nothing, and a move to (105,50) starts the drag.
                    if (Math.Abs(position.X - _startPoint.X) > SystemParameters.MinimumHorizontalDragDistance ||
                          Math.Abs(position.Y - _startPoint.Y) > SystemParameters.MinimumVerticalDragDistance)
                        StartDrag(e);
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.ToString());
            }
        }

        /// <summary>
        /// 是否虚拟拖拽
        /// </summary>
        public bool? IsVirtualDrop { get { return this._IsVirtualDrop; } set { this._IsVirtualDrop = value; } }
        #endregion

        #region 拖动状态,允许的拖动模式
        /// <summary>
        /// True from just before the copy window is created until DoDragDrop returns, which stops
        /// the move handler from starting a nested drag.
        /// </summary>
        protected bool IsDragging
        {
            get
            {
                return _isDragging;
            }
            set
            {
                _isDragging = value;
            }
        }

        /// <summary>
        /// Gets or set the effect allowed for drag and drop.
        /// </summary>
        public DragDropEffects AllowedEffects
        {
            get
            {
                return _allowedEffects;
            }
            set
            {
                _allowedEffects = value;
            }
        }

        protected bool AllowsLink
        {
            get
            {
                // Each Allows property tests one flag bit of AllowedEffects, so combined values
                // such as Copy|Move report true for both.
                return (AllowedEffects & DragDropEffects.Link) != 0;
            }
        }

        protected bool AllowsMove
        {
            get
            {
                return (AllowedEffects & DragDropEffects.Move) != 0;
            }
        }

        protected bool AllowsCopy
        {
            get
            {
                return (AllowedEffects & DragDropEffects.Copy) != 0;
            }
        }
        #endregion

        #region 拖动相关方法

        /// <summary>
        /// 开始拖拽动作,主要的拖拽操作方法
        /// </summary>
        /// <param name="args"></param>
        void StartDrag(MouseEventArgs args)
        {
            try
            {
                // args.Source is the element the mouse event reports, which can sit inside
                // _dragSource. That element is what gets put in the data and shown in the copy
                // window.
                if (args == null || args.Source == null || _dragSource == null)
                {
                    return;
                }

                // When this runs again before a drag has finished, it closes the leftover window
                // and returns without starting a drag.
                if (!this._canDrag)//解决鼠标多次按下与抬起引出的异常后果
                {
                    sb_Completed(null, null);
                    return;
                }
                this._canDrag = false;

                // Closes any window left from an earlier drag before building a new one; this also
                // resets IsVirtualDrop through sb_Completed.
                sb_Completed(null, null);
                _data = null;

                UIElement dragtarget = null;
                dragtarget = args.Source as UIElement;
                // The data format key is the type name string "System.Windows.UIElement", so drop
                // targets must ask for that format to get the element.
                _data = new DataObject(typeof(UIElement).ToString(), dragtarget);


                if (dragtarget == null || _data == null)
                {
                    // Restoring the flag on this early exit keeps later drags possible; IsDragging
                    // was never set, so nothing else needs undoing.
                    this._canDrag = true;
                    return;
                }

                if (dragtarget != null)
                {
                    DragData.Data = dragtarget;
                }
                else
                {
                    IsDragging = false;
                    return;
                }

                // Keys are read once here, so pressing Ctrl or Shift later in the drag does not
                // change the offered effect.
                _effects = GetDragDropEffects();

                // Handlers go on _dragSource for the duration of DoDragDrop; query-continue events
                // repeat throughout the drag and drive the window movement.
                DragDrop.AddPreviewQueryContinueDragHandler(_dragSource, onQueryContinueDrag);
                DragDrop.AddGiveFeedbackHandler(_dragSource, onGiveFeedback);

                IsDragging = true;
                // If the window cannot be built, both flags are reset so the next move can try
                // again.
                if (!CreateDragDropWindow(dragtarget))
                {
                    IsDragging = false;
                    this._canDrag = true;
                    return;
                }

                //解决拖动时显示边框问题
                _dragdropWindow.Show();

                System.Drawing.Rectangle rectangle;
                rectangle = System.Windows.Forms.Screen.GetWorkingArea(new System.Drawing.Point(0, 0));

                try
                {
                    //try方法主要为了解决拖动结束时，多次鼠标抬起引起的异常
                    _resultEffects = DragDrop.DoDragDrop(_dragSource, _data, _effects);
                }
                catch
                {
                    _resultEffects = DragDropEffects.None;
                }
                finally
                {
                    _resultEffects = DragDropEffects.None;
                }


                // Handlers are removed after the loop so later drags from the same element, run by
                // other code, do not move a window.
                DestroyDragDropWindow();
                DragDrop.RemovePreviewQueryContinueDragHandler(_dragSource, onQueryContinueDrag);
                DragDrop.RemoveGiveFeedbackHandler(_dragSource, onGiveFeedback);
                IsDragging = false;

                // IsDragging is already false here, so DragFinished only releases mouse capture
                // and does not close the window again.
                DragFinished(_resultEffects);

                //解决拖动时间过长，后续事件冲突问题
                this._canDrag = true;
            }
            catch (Exception exc)
            {
                // Re-enables dragging after an exception so one failure does not block all later
                // drags.
                this._canDrag = true;
                MessageBox.Show(exc.ToString());
            }
        }

        /// <summary>
        /// Returns exactly one flag by priority: Ctrl+Shift gives Link, Ctrl gives Copy, anything
        /// else gives Move, each only if allowed. With the default Copy|Move, Ctrl+Shift skips Link
        /// and gives Copy, and no keys give Move. With only Link allowed and no keys, the result is
        /// None.
        /// </summary>
        DragDropEffects GetDragDropEffects()
        {
            DragDropEffects effect = DragDropEffects.None;

            try
            {
                bool ctrl = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
                bool shift = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);

                if (ctrl && shift && AllowsLink)
                {
                    effect |= DragDropEffects.Link;
                }
                else if (ctrl && AllowsCopy)
                {
                    effect |= DragDropEffects.Copy;
                }
                else if (AllowsMove)
                {
                    effect |= DragDropEffects.Move;
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.ToString());
            }

            return effect;
        }

        void onGiveFeedback(object sender, GiveFeedbackEventArgs args)
        {
            try
            {
                // Suppresses the system drag-effect cursors; no other cursor is set here, so the
                // current cursor stays.
                args.UseDefaultCursors = false;
                args.Handled = true;
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.ToString());
            }
        }

        void onQueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            // Leaves e.Action untouched, so the default continue, drop or cancel decision stands;
            // it only moves the copy window.
            UpdateWindowLocation();
        }

        #endregion

        #region 辅助内置窗体及控件

        /// <summary>
        /// 销毁内置的辅助窗体
        /// </summary>
        protected void DestroyDragDropWindow()
        {
            try
            {
                if (_dragdropWindow != null)
                {
                    sb_Completed(null, null);
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.ToString());
            }
        }

        /// <summary>
        /// Closing and nulling the window makes repeated calls harmless, which StartDrag and
        /// DestroyDragDropWindow rely on when calling this with null arguments.
        /// </summary>
        void sb_Completed(object sender, EventArgs e)
        {
            try
            {
                if (_dragdropWindow != null)
                {
                    _dragdropWindow.Close();
                    _dragdropWindow = null;
                }

                // A true or false value becomes false and null stays null, so a set IsVirtualDrop
                // is cleared after each window close.
                this._IsVirtualDrop = this._IsVirtualDrop.HasValue ? false : (bool?)null;
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.ToString());
            }
        }

        /// <summary>
        /// ＠加载内置辅助窗体
        /// </summary>
        /// <param name="dragElement"></param>
        protected bool CreateDragDropWindow(Visual dragElement)
        {
            try
            {
                //创建内置辅助窗体
                CreateDragWindow(dragElement);
                // Positions the window at once so its first frame appears at the cursor rather
                // than at the default location.
                UpdateWindowLocation();
                return true;
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.ToString());
            }

            return false;
        }

        /// <summary>
        /// ＠加载内置辅助窗体
        /// </summary>
        /// <param name="dragElement"></param>
        void CreateDragWindow(Visual dragElement)
        {
            try
            {
                // Borderless, transparent and topmost, with no taskbar button; it is neither a
                // drop target nor hit-testable, so it cannot intercept the drag it is showing.
                _dragdropWindow = new Window();
                _dragdropWindow.WindowStyle = WindowStyle.None;
                _dragdropWindow.AllowsTransparency = true;
                _dragdropWindow.AllowDrop = false;
                _dragdropWindow.Background = null;
                _dragdropWindow.IsHitTestVisible = false;
                _dragdropWindow.SizeToContent = SizeToContent.WidthAndHeight;
                _dragdropWindow.Topmost = true;
                _dragdropWindow.ShowInTaskbar = false;
                // Also records positions on later left-button presses on the dragged element
                // itself.
                if (dragElement as FrameworkElement != null)
                {
                    (dragElement as FrameworkElement).MouseLeftButtonDown += fe_MouseLeftButtonDown;
                }

                // The handle exists only once SourceInitialized fires. Adding the layered and
                // transparent extended styles makes the window pass mouse input to the windows
                // beneath it.
                _dragdropWindow.SourceInitialized += (sender, args) =>
                {
                    IntPtr _windowhandle = ((System.Windows.Interop.HwndSource)PresentationSource.FromVisual(_dragdropWindow)).Handle;
                    int _currentstyle = PeHostWin32.GetWindowLong(_windowhandle, PeHostWin32.GWL_EXSTYLE);
                    PeHostWin32.SetWindowLong(_windowhandle, PeHostWin32.GWL_EXSTYLE, _currentstyle | PeHostWin32.WS_EX_LAYERED | PeHostWin32.WS_EX_TRANSPARENT);
                };

                Grid grid = new Grid();
                Rectangle rectangle = new Rectangle();
                // The cast throws for a Visual that is not a FrameworkElement; CreateDragWindow's
                // catch reports that.
                rectangle.Width = ((FrameworkElement)dragElement).ActualWidth;
                rectangle.Height = ((FrameworkElement)dragElement).ActualHeight;

                // The VisualBrush paints the live element, Stretch.None keeps its natural size,
                // and 0.65 opacity marks the copy.
                VisualBrush Visual = new VisualBrush(dragElement);
                Visual.Stretch = Stretch.None;
                rectangle.Fill = Visual;
                grid.Children.Add(rectangle);
                _dragdropWindow.Content = grid;
                rectangle.Opacity = 0.65;
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.ToString());
            }
        }

        /// <summary>
        /// 获取一些位置信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void fe_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                PeHostWin32.GetCursorPos(out _pScene);
                // If the sender is not a FrameworkElement, the offset is measured from the root
                // instead of the element.
                _pointClickInTheHost = e.GetPosition(sender as FrameworkElement);
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.ToString());
            }
        }

        /// <summary>
        /// ＠同步辅助窗体信息
        /// </summary>
        protected void UpdateWindowLocation()
        {
            try
            {
                if (_dragdropWindow != null)
                {
                    PeHostWin32.POINT pCurrent;
                    // If the cursor cannot be read, the window stays where it was for this event.
                    if (!PeHostWin32.GetCursorPos(out pCurrent))
                        return;

                    Point pDip = new Point(pCurrent.X, pCurrent.Y);
                    PresentationSource source = _dragSource != null ? PresentationSource.FromVisual(_dragSource) : null;
                    if (source != null && source.CompositionTarget != null)
                        pDip = source.CompositionTarget.TransformFromDevice.Transform(pDip);
                    _dragdropWindow.Left = pDip.X - _pointClickInTheHost.X;
                    _dragdropWindow.Top = pDip.Y - _pointClickInTheHost.Y;
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.ToString());
            }
        }

        #endregion

        #region 拖动完成事项
        /// <summary>
        /// 拖动完成事项
        /// </summary>
        /// <param name="ret"></param>
        protected void DragFinished(DragDropEffects ret)
        {
            try
            {
                // Releases any mouse capture so the element receives normal input again after the
                // drag.
                Mouse.Capture(null);

                // Closes the window only when a drag is still marked as running.
                if (IsDragging)
                {
                    DestroyDragDropWindow();
                }

                IsDragging = false;
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.ToString());
            }
        }
        #endregion
    }
}
