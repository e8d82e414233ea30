/*
 * Lays out a group of parameter controls in an evenly sized grid with a configurable column count,
 * and can add a thumbnail column with a button that opens the enlarged picture in a modal popup.
 * When the control loads, InitParamElements passes the element collection to
 * CreateMultiRowElement. That method calls CreateGrid to clear and rebuild the ParentParams grid,
 * then places each element by row and column. When ShowPicture is set, CreateGrid adds the picture
 * column through CreateImageGrid. The group collapses itself when it has no elements or all of
 * them are collapsed, and clicks on UIPageParamElement items are passed on through the
 * ParamElementSelected event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DotNet.Language;
using GalaSoft.MvvmLight.Command;
using WELRITO.Controls;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;

namespace WELRITO.ParamControls
{
    /// <summary>
    /// 参数组控件
    /// </summary>
    public partial class ParamGroupCtl : UserControl
    {

        public static readonly DependencyProperty ShowGroupNameProperty =
            DependencyProperty.Register("ShowGroupName", typeof(Visibility), typeof(ParamGroupCtl));

        public static readonly DependencyProperty GroupNameProperty =
            DependencyProperty.Register("GroupName", typeof(string), typeof(ParamGroupCtl));

        /// <summary>
        /// 是否显示组名
        /// </summary>
        public Visibility ShowGroupName
        {
            get { return (Visibility)GetValue(ShowGroupNameProperty); }
            set { SetValue(ShowGroupNameProperty, value); }
        }
        /// <summary>
        /// 组名
        /// </summary>
        public string GroupName
        {
            get { return (string)GetValue(GroupNameProperty); }
            set { SetValue(GroupNameProperty, value); }
        }

        /// <summary>
        /// 显示列数
        /// </summary>
        public int Column { get; set; }

        /// <summary>
        /// 参数控件集合
        /// </summary>
        public ICollection<FrameworkElement> ParamElements { get; set; }

        /// <summary>
        /// 参数控件组ID
        /// </summary>
        /// 对应DB表的数据
        public int GroupId { get; set; }

        /// <summary>
        /// 点击参数控件命令
        /// </summary>
        public RelayCommand<object> MouseClickCommand { get; private set; }

        public ParamGroupCtl()
        {
            InitializeComponent();

            // Making the control its own DataContext lets bindings inside it resolve against the
            // control's own properties.
            DataContext = this;

            Column = 1;
            // The group starts collapsed and becomes visible only once InitParamElements finds an
            // element that is not collapsed.
            Visibility = Visibility.Collapsed;
            ParamElements = new ObservableCollection<FrameworkElement>();

            // Because the layout is built on Loaded, it uses values for Column, ShowPicture, the
            // image URIs and ParamElements that are set after construction, rather than the
            // constructor's defaults.
            Loaded += (s, e) =>
                {
                    InitParamElements(ParamElements);
                };
        }

        public void InitParamElements(ICollection<FrameworkElement> elements)
        {
            // The passed collection replaces ParamElements, and the visibility check at the end
            // runs over all of it, including elements that were filtered out of the layout.
            ParamElements = elements;

            // With two columns, or with the picture column shown, elements that are not Visible
            // are dropped before layout so they take no cell. Otherwise every element gets a cell
            // even if collapsed: three elements in one column with the middle one collapsed still
            // use three rows.
            if (2 == Column)
            {
                CreateMultiRowElement(elements.Where(x =>
                    x.Visibility == Visibility.Visible).ToList(), Column);
            }
            else
            {
                if (ShowPicture)
                {
                    CreateMultiRowElement(elements.Where(x =>
                    x.Visibility == Visibility.Visible).ToList(), Column);
                }
                else
                {


                    CreateMultiRowElement(elements, Column);
                }
            }
            // Collapses the whole group when it has no elements or every element is collapsed; a
            // Hidden element counts as present and keeps the group visible.
            if (ParamElements.Count == 0 || ParamElements.All(x => x.Visibility == Visibility.Collapsed))
                Visibility = Visibility.Collapsed;
            else
                Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 创建控件网格
        /// </summary>
        /// <param name="elements"></param>
        /// <param name="n"></param>
        public void CreateMultiRowElement(ICollection<FrameworkElement> elements, int n)
        {
            // Example: 5 elements in 2 columns give (5 + 2 - 1) / 2 = 3 rows, with element 4 at row 2,
            // column 0. With n of 0 the grid is still cleared, but no element is placed.
            int rowCount = n == 0 ? 0 : (elements.Count + n - 1) / n;
            // CreateGrid clears ParentParams first, so calling this again replaces the previous
            // layout instead of adding to it.
            Grid grd = CreateGrid(rowCount, n);
            grd.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            grd.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            if (n == 0) return;

            // Element i goes to row i / n and column i % n, so each row fills left to right; the
            // picture column, if any, comes after the n parameter columns and is never given an
            // element.
            var ele = elements.ToArray();
            for (int i = 0; i < ele.Count(); i++)
            {
                int row = i / n;
                int coloumn = i % n;

                FrameworkElement itemElement = ele[i];
                itemElement.SetValue(Grid.ColumnProperty, coloumn);
                itemElement.SetValue(Grid.RowProperty, row);
                grd.Children.Add(itemElement);
            }
        }

        /// <summary>
        /// 创建网格布局
        /// </summary>
        /// <param name="rowCount"></param>
        /// <param name="columnCount"></param>
        /// <returns></returns>
        internal Grid CreateGrid(int rowCount, int columnCount)
        {
            // Children and both definition collections are cleared so the grid is rebuilt from
            // scratch for the new element set.
            ParentParams.Children.Clear();
            ParentParams.ColumnDefinitions.Clear();
            ParentParams.RowDefinitions.Clear();
            //创建网格列
            for (int i = 0; i < columnCount; i++)
            {
                ColumnDefinition clmDef = new ColumnDefinition();
                // Star sizing splits the available width evenly between parameter columns, and the
                // row loop below does the same for height.
                clmDef.Width = new GridLength(1, GridUnitType.Star);
                ParentParams.ColumnDefinitions.Add(clmDef);
            }
            //创建网格行
            for (int j = 0; j < rowCount; j++)
            {
                RowDefinition rowDef = new RowDefinition();
                rowDef.Height = new GridLength(1, GridUnitType.Star);
                ParentParams.RowDefinitions.Add(rowDef);
            }
            // The picture column is Auto-sized and added after the parameter columns, so its index
            // is columnCount. CreateImageGrid reads that index from the definition count, so it
            // has to be called after this column is added.
            if (ShowPicture)
            {


                ColumnDefinition contentColumnDef = new ColumnDefinition();
                contentColumnDef.Width = new GridLength(1, GridUnitType.Auto);
                ParentParams.ColumnDefinitions.Add(contentColumnDef);
                ParentParams.Children.Add(CreateImageGrid(rowCount));
            }
            ParentParams.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            return ParentParams;

        }
        /// <summary>
        /// 创建图片显示按钮
        /// </summary>
        /// <param name="n"></param>
        /// <returns></returns>
        private Grid CreateImageGrid(int n)
        {

            Grid outGrid = new Grid();
            // The picture takes the top row, which gets all remaining height as the only star row,
            // and the button sits in a fixed 40-pixel row below it.
            outGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(10, GridUnitType.Star) });
            outGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Pixel) });
            //边框
            Border bdr = new Border();
            bdr.BorderThickness = new Thickness(0);
            bdr.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF869AB8"));
            //图片
            Image img = new Image();
            // SmallImageUri must hold an absolute URI, because the Uri constructor throws
            // UriFormatException for the empty default or for a relative path.
            BitmapImage source = new BitmapImage(new Uri(SmallImageUri));
            img.Source = source;
            // The image is fixed at the bitmap's own size in device-independent units, and the
            // button below is given the same width so the two line up.
            img.Width = source.Width;
            img.Height = source.Height;
            bdr.Child = img;
            bdr.SetValue(Grid.ColumnProperty, 0);
            //显示大图按钮
            Button bt = new Button();
            bt.Content = LanguagePackage.FindKey("ShowButtonImage");
            bt.Margin = new Thickness(0, 5, 0, 0);
            bt.Click += new RoutedEventHandler(ShowImage_Click);
            bt.Width = img.Width;
            bt.SetValue(Grid.RowProperty, 1);

            outGrid.Children.Add(bdr);
            outGrid.Children.Add(bt);
            // Puts the block in the last column, which CreateGrid has just added for the picture.
            outGrid.SetValue(Grid.ColumnProperty, ParentParams.ColumnDefinitions.Count - 1);
            outGrid.SetValue(Grid.RowProperty, 0);
            // Spans all n parameter rows from the top of the picture column.
            outGrid.SetValue(Grid.RowSpanProperty, n);
            outGrid.VerticalAlignment = System.Windows.VerticalAlignment.Top;
            outGrid.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
            return outGrid;
        }
        /// <summary>
        /// 鼠标单击命令
        /// </summary>
        /// <param name="obj"></param>
        private void OnMouseClickCommand(object obj)
        {
            // Only a UIPageParamElement argument is passed on; any other parameter is ignored and
            // no event is raised.
            var ele = obj as UIPageParamElement;
            if (null == ele)
            {
                return;
            }
            //Notify others
            OnParamElementEvent(new ParamElementEventArgs(ele));
        }

        private void ParamElements_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems.Count == 0)
                Visibility = Visibility.Collapsed;
            else
                Visibility = Visibility.Visible;
            
        }

        /// <summary>
        /// 取消选中的参数条目
        /// </summary>
        public void ClearSelectedItem()
        {
            
        }
        /// <summary>
        /// 参数控件事件
        /// </summary>
        public event EventHandler<ParamElementEventArgs> ParamElementSelected;

        private void OnParamElementEvent(ParamElementEventArgs e)
        {
            if (null != ParamElementSelected)
            {
                ParamElementSelected(this, e);
            }
        }

        /// <summary>
        /// The default is false, so the picture column and its button appear only when a caller
        /// turns them on.
        /// </summary>
        public static readonly DependencyProperty ShowPictureProperty =
           DependencyProperty.Register("ShowPicture", typeof(bool), typeof(ParamGroupCtl),
           new PropertyMetadata(false));

        public static readonly DependencyProperty ImageUriProperty =
           DependencyProperty.Register("ImageUri", typeof(string), typeof(ParamGroupCtl),
           new PropertyMetadata(""));

        public static readonly DependencyProperty SmallImageUriProperty =
           DependencyProperty.Register("SmallImageUri", typeof(string), typeof(ParamGroupCtl),
           new PropertyMetadata(""));


        /// <summary>
        /// 文本上张图片
        /// </summary>
        public bool ShowPicture
        {
            get { return (bool)GetValue(ShowPictureProperty); }
            set { SetValue(ShowPictureProperty, value); }
        }

        /// <summary>
        /// 放大后图片的地址
        /// </summary>
        public string ImageUri
        {
            get { return (string)GetValue(ImageUriProperty); }
            set { SetValue(ImageUriProperty, value); }
        }

        /// <summary>
        /// 文本上的小图片，注意不要和下面显示大图的Image混淆
        /// </summary>
        public string SmallImageUri
        {
            get { return (string)GetValue(SmallImageUriProperty); }
            set { SetValue(SmallImageUriProperty, value); }
        }
        /// <summary>
        /// 显示大图
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowImage_Click(object sender, RoutedEventArgs e)
        {
            // Opens a modal 800 by 500 popup, centred on screen, that shows ImageUri; ShowDialog
            // blocks this handler until the window is closed.
            PopupWindow w = new PopupWindow();

            w.SetCommonContent(new ImageShowUserControl() { ImageUrl = ImageUri });

            w.TitleName = LanguagePackage.FindKey("ShowButtonImageTitle");
            w.Width = 800;
            w.Height = 500;
            w.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            w.ShowDialog();

        }
    }
    public class ParamElementEventArgs : EventArgs
    {
        /// <summary>
        /// Carries the clicked element to ParamElementSelected subscribers.
        /// </summary>
        public UIPageParamElement Element { get; private set; }
        public ParamElementEventArgs(UIPageParamElement element)
        {
            this.Element = element;
        }
    }
}
