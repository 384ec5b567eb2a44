/*
 * Lets the user draw freehand strokes, lines, arrows, rectangles and ellipses over an
 * ItemsControl, each shape kept as a WPF Path in the Strokes collection the view binds to. A
 * left-button press records StartPoint and captures the mouse; each move with the button held
 * calls DrawAction, which on the first move of a gesture creates a Path with the current color and
 * thickness and then fills Points, and DisplayPath turns Points into that Path's geometry.
 * Releasing the button clears DrawPath so the next gesture starts a new Path. SetDrawAction picks
 * the shape; RevokeMark and ClearMark remove finished paths.
 */
using Caliburn.Micro;
using Infrastructure;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace CybeLix.RenbeNor
{
    /// <summary>
    /// 屏幕在线标注功能
    /// </summary>
    public class ScreenMarkViewModel : Screen
    {
        /// <summary>
        /// 绘制集合
        /// </summary>
        private BindableCollection<Path> strokes = new BindableCollection<Path>();
        /// <summary>
        /// Where the current gesture began; every shape is built from this point to the current
        /// mouse position.
        /// </summary>
        private Point StartPoint;//绘制开始点
        /// <summary>
        /// The Path of the gesture in progress, null between gestures; the draw methods create a
        /// new Path whenever it is null.
        /// </summary>
        private Path DrawPath;
        /// <summary>
        /// One geometry reused for every redraw; each path receives its own copy of it.
        /// </summary>
        private readonly StreamGeometry geometry = new StreamGeometry();

        /// <summary>
        /// Points of the current gesture: the pen appends to the list, while the shape methods
        /// replace it on every move.
        /// </summary>
        private List<Point> Points;

        /// <summary>
        /// The draw method called on each mouse move, chosen by SetDrawAction; it starts as the
        /// pen.
        /// </summary>
        private Action<Point> DrawAction;

        public BindableCollection<Path> Strokes
        {
            get => strokes;
            set
            {
                if (Equals(strokes, value))
                {
                    return;
                }

                strokes = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Strokes)));
            }
        }

        private SolidColorBrush markColor;
        public SolidColorBrush MarkColor
        {
            get { return markColor; }
            set
            {
                if (Equals(markColor, value))
                {
                    return;
                }

                markColor = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(MarkColor)));
            }
        }

        private double thickness;
        public double Thickness
        {
            get { return thickness; }
            set
            {
                if (thickness == value)
                {
                    return;
                }

                thickness = value;
                OnPropertyChanged(new PropertyChangedEventArgs(nameof(Thickness)));
            }
        }
        public ScreenMarkViewModel()
        {
            InitMarkColor();
        }
        private void InitMarkColor()
        {
            MarkColor = Brushes.Red;
            Thickness = 2;
            DrawAction = DrawPen;
        }

        #region  绘制方法定义

        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
        }
        protected override async Task OnDeactivateAsync(bool close, CancellationToken cancellationToken)
        {
            // Clear runs on every deactivation, whether or not the screen is closing, before the
            // base deactivation continues.
            Clear();
            await base.OnDeactivateAsync(close, cancellationToken);
        }
        //对象销毁时的清理方法
        public void Clear()
        {
            // After Clear, Strokes, MarkColor and DrawAction are null, so mouse moves draw nothing
            // and no new path can be added until they are set again.
            DrawPath = null;
            Points?.Clear();
            geometry.Clear();
            Strokes?.Clear();
            Strokes = null;
            MarkColor = null;
            DrawAction = null;
            ConsoleManager.WriteDebug($"ScreenMarkViewModel:Clear");
        }

        public void ClearNotNull()
        {
            // Unlike Clear, this keeps the collection, color, thickness and draw method, so
            // drawing can go on afterwards.
            Points?.Clear();
            geometry.Clear();
            Strokes?.Clear();
            ConsoleManager.WriteDebug($"ScreenMarkViewModel:Clear");
        }
        #endregion

        #region 更改绘制方法
        /// <summary>
        /// 更改绘制方法
        /// </summary>
        public void SetDrawAction(BrushType brushType)
        {
            // Switching during a gesture keeps the current DrawPath, so the remaining moves of
            // that gesture draw the new shape into the same Path; unknown values fall back to the
            // pen.
            switch (brushType)
            {
                case BrushType.Pen:
                    DrawAction = DrawPen;
                    break;
                case BrushType.Arrow:
                    DrawAction = DrawArrow;
                    break;
                case BrushType.Line:
                    DrawAction = DrawLine;
                    break;
                case BrushType.Square:
                    DrawAction = DrawSquare;
                    break;
                case BrushType.Eclipse:
                    DrawAction = DrawEllipse;
                    break;
                default:
                    DrawAction = DrawPen;
                    break;
            }
        }
        #endregion

        #region 视图事件
        //鼠标左键按下
        public void OnPreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs args)
        {
            ItemsControl viewPort = sender as ItemsControl;
            if (viewPort != null)
            {
                StartPoint = args.GetPosition(viewPort);
                // Capturing the mouse keeps move and release events coming to the control while
                // the pointer is outside it.
                viewPort.CaptureMouse();
            }
        }
        //鼠标在绘制过程中移动
        public void OnPreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Moves without the left button held are ignored, so hovering draws nothing.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                ItemsControl viewPort = sender as ItemsControl;
                if (viewPort != null)
                {
                    Point currentpos = e.GetPosition(viewPort);
                    DrawAction?.Invoke(currentpos);
                    // The whole current shape is redrawn on every move, since the shape methods
                    // rebuild Points each time.
                    DisplayPath(ref Points, ref DrawPath);
                }
            }
        }
        //鼠标左键释放
        public void OnPreviewMouseLeftButtonUp(object sender)
        {
            ItemsControl viewPort = sender as ItemsControl;
            if (viewPort != null)
            {
                // Clearing DrawPath ends the gesture while the finished Path stays in Strokes; a
                // press and release with no move in between adds nothing.
                if (DrawPath != null)
                {
                    DrawPath = null;
                }
                viewPort.ReleaseMouseCapture();
            }
        }
        #endregion

        #region 对外功能方法
        /// <summary>
        /// 撤销
        /// </summary>
        public void RevokeMark()
        {
            try
            {
                // Removes the most recently added Path, which is the latest gesture because every
                // draw method appends to Strokes.
                if (Strokes?.Count > 0)
                {
                    Strokes?.RemoveAt(Strokes.Count - 1);
                }
            }
            catch (Exception e)
            {

                ConsoleManager.WriteError("RevokeMark---" + e.Message);
            }

        }
        /// <summary>
        /// 清除
        /// </summary>
        public void ClearMark()
        {
            try
            {
                Strokes?.Clear();
            }
            catch (Exception e)
            {

                ConsoleManager.WriteError("ClearMark---" + e.Message);
            }

        }
        #endregion
        /// <summary>
        /// 显示绘制路线
        /// </summary>
        /// <param name="points">点的集合</param>
        /// <param name="path">绘制层</param>
        private void DisplayPath(ref List<Point> points, ref Path path)
        {
            try
            {
                // Opening the StreamGeometry discards its previous figure, so the whole point list
                // is written again each time.
                using (StreamGeometryContext ctx = geometry.Open())
                {
                    for (int i = 0; i < points.Count; i++)
                    {
                        if (i == 0)
                        {
                            // The figure is marked filled so a Path with a Fill brush, as the
                            // arrow uses, shows a solid shape; stroke-only paths have no Fill and
                            // show just the outline.
                            ctx.BeginFigure(points[0], isFilled: true, isClosed: false);

                        }
                        else
                        {
                            ctx.LineTo(points[i], isStroked: true, isSmoothJoin: true);
                        }

                    }
                }
                // Each Path gets its own copy, so reopening the shared geometry for the next move
                // or gesture does not alter paths already drawn; errors such as a null path or
                // point list are logged, not rethrown.
                path.Data = geometry.Clone();
            }
            catch (Exception e)
            {

                ConsoleManager.WriteError("DisplayPath---" + e.Message);
            }

        }

        #region 几何绘制

        #region 画笔 
        /// <summary>
        /// 画笔
        /// </summary>
        /// <param name="point"></param>
        private void DrawPen(Point point)
        {
            try
            {
                if (DrawPath == null)
                {
                    DrawPath = new Path { Stroke = MarkColor, StrokeThickness = Thickness };
                    // A pen stroke begins at StartPoint and then gains one point per mouse move,
                    // giving a polyline along the pointer's track.
                    Points = new List<Point> { StartPoint };
                    Strokes.Add(DrawPath);

                }
                Points.Add(point);
            }
            catch (Exception e)
            {

                ConsoleManager.WriteError("DrawPen---" + e.Message);
            }

        }
        #endregion

        #region 方形 直线 箭头
        /// <summary>
        /// 方形
        /// </summary>
        /// <param name="point"></param>
        private void DrawSquare(Point point)
        {
            try
            {
                if (DrawPath == null)
                {
                    DrawPath = new Path { Stroke = MarkColor, StrokeThickness = Thickness };
                    Strokes.Add(DrawPath);
                }
                // Five points trace the rectangle and return to the start to close it: from
                // (10,10) to (50,30) they are (10,10), (10,30), (50,30), (50,10), (10,10).
                Points = new List<Point> { StartPoint, new Point(StartPoint.X, point.Y), new Point(point.X, point.Y), 
                    new Point(point.X, StartPoint.Y), new Point(StartPoint.X, StartPoint.Y) };
            }
            catch (Exception e)
            {

                ConsoleManager.WriteError("DrawSquare---" + e.Message);
            }

        }

        private void DrawEllipse(Point point)
        {
            try
            {
                if (DrawPath == null)
                {
                    DrawPath = new Path { Stroke = MarkColor, StrokeThickness = Thickness };
                    Strokes?.Add(DrawPath);
                }

                // The ellipse fits the box spanned by StartPoint and the current point.
                Points = GenerateEclipseGeometry(StartPoint, point);
            }
            catch (Exception e)
            {

                ConsoleManager.WriteError("DrawEllipse---"+e.Message);
            }
        }

        /// <summary>
        /// 生成椭圆（圆）的坐标
        /// </summary>
        /// <param name="st">起始点</param>
        /// <param name="ed">结束点</param>
        /// <returns></returns>
        public List<Point> GenerateEclipseGeometry(Point st, Point ed)
        {
            //从起始点和结束点得到x半径和y半径
            double a = 0.5 * (ed.X - st.X);
            // A leftward or upward drag makes a or b negative, which only reverses the direction
            // the points run around the same ellipse.
            double b = 0.5 * (ed.Y - st.Y);

            List<Point> items = new List<Point>();

            // 0~2*PI表示弧度，可自行调整步长
            for (double item = 0; item <= System.Math.PI * 2; item += 0.01)
            {
                // From (0,0) to (100,50) the center is (50,25) with a = 50 and b = 25, so the
                // first point is (100,25); the 0.01 step yields about 629 points ending just short
                // of 2π, leaving a tiny gap before the first point.
                items.Add(new Point(0.5 * (st.X + ed.X) + a * System.Math.Cos(item),
                    0.5 * (st.Y + ed.Y) + b * System.Math.Sin(item)));
            }
            return items;
        }
        /// <summary>
        /// 直线
        /// </summary>
        /// <param name="point"></param>
        private void DrawLine(Point point)
        {
            try
            {
                if (DrawPath == null)
                {
                    DrawPath = new Path { Stroke = MarkColor, StrokeThickness = Thickness };
                    Strokes.Add(DrawPath);
                }
                // A line is just the start and the current point, replaced on every move.
                Points = new List<Point> { StartPoint, point };
            }
            catch (Exception e)
            {

                ConsoleManager.WriteError("DrawLine---" + e.Message);
            }

        }

        /// <summary>
        /// 箭头
        /// </summary>
        /// <param name="point"></param>
        private void DrawArrow(Point point)
        {
            try
            {
                if (DrawPath == null)
                {
                    // The arrow is drawn as a filled outline with Fill and no Stroke brush, so
                    // Thickness matters only through the head size in CreateArrow.
                    DrawPath = new Path { Fill = MarkColor, StrokeThickness = Thickness };
                    Strokes?.Add(DrawPath);
                }
                Points = CreateArrow(StartPoint, point);
            }
            catch (Exception e)
            {

                ConsoleManager.WriteError("DrawArrow---" + e.Message);
            }

        }
        /// <summary>
        /// 箭头图形
        /// </summary>
        /// <param name="start">起始点</param>
        /// <param name="end">终止点</param>
        /// <param name="ArrowAngle">箭头张开角度（弧度）</param>
        /// <returns></returns>
        private List<Point> CreateArrow(Point start, Point end, double ArrowAngle = 0.45)
        {
            // With Thickness 2 the head is 11 units long.
            var headLength = Thickness * 2 + 7;
            // A vertical drag divides by zero and gives an infinite slope, which Atan turns into
            // ±π/2; identical start and end points give NaN and so NaN coordinates.
            var slope = (end.Y - start.Y) / (end.X - start.X);
            var shaftAngle = Math.Atan(slope);

            var angleDouble1 = (shaftAngle - ArrowAngle);
            var angleDouble2 = (shaftAngle + ArrowAngle);
            // Atan only returns angles between -π/2 and π/2, so for a rightward arrow this sign
            // flips the wing offsets to point back along the shaft toward start.
            var backSign = (end.X > start.X) ? -1 : 1;

            var pointX1 = end.X + backSign * (headLength) * Math.Cos(angleDouble1);
            var pointY1 = end.Y + backSign * (headLength) * Math.Sin(angleDouble1);
            var pointX2 = end.X + backSign * (headLength) * Math.Cos(angleDouble2);
            var pointY2 = end.Y + backSign * (headLength) * Math.Sin(angleDouble2);

            // The inner points sit 25% and 75% of the way between the two wing tips, so the
            // polygon has a narrow shaft from start: for (0,0) to (100,0) with Thickness 2 the
            // wings are about (90.1, 4.8) and (90.1, -4.8) and the inner points (90.1, 2.4) and
            // (90.1, -2.4).
            var ArrowInsidePoint = new Point(pointX1 + 0.25 * (pointX2 - pointX1), pointY1 + 0.25 * (pointY2 - pointY1));
            var ArrowInsidePoint2 = new Point(pointX1 + (1 - 0.25) * (pointX2 - pointX1), pointY1 + (1 - 0.25) * (pointY2 - pointY1));

            List<Point> arrowPoints = new List<Point>()
            {
                start,
                ArrowInsidePoint,//箭头左侧内点
                new Point(pointX1,pointY1),  //左端点
                end,
                new Point(pointX2, pointY2),
                ArrowInsidePoint2,//箭头右侧内点
                start
            };
            return arrowPoints;
        }
        #endregion 
        #endregion

    }
}
