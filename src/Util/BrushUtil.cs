/*
 * Builds one shared set of WPF brushes when the class is first used and maps integer colour codes
 * to them through GetBrush. The Fresh methods turn an on/off flag plus a colour code into the
 * background, the foreground and sometimes ON/OFF text on a control, so every screen shows the
 * same states the same way. The brushes are not frozen, so, as WPF dispatcher objects, they can be
 * used only on the thread that first touched BrushUtil.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LanleVio.Util
{
    public class BrushUtil
    {
        public static SolidColorBrush blackBrush;
        public static SolidColorBrush limeBrush;
        public static SolidColorBrush aliceBrush;
        public static SolidColorBrush redBrush;
        public static SolidColorBrush whiteBrush;
        public static SolidColorBrush grayBrush;
        public static SolidColorBrush greenBrush;
        public static SolidColorBrush orangeBrush;
        public static LinearGradientBrush greenLinearBrush;
        public static LinearGradientBrush grayLinearBrush;
        public static LinearGradientBrush limeLinearBrush;
        public static LinearGradientBrush lightGrayLinearBrush;

        /// <summary>
        /// Colour codes accepted by GetBrush and the Fresh methods; they are lookup keys, not
        /// colour values.
        /// </summary>
        public const int BLACK = 0;
        public const int RED = 1;
        public const int LIME = 2;
        public const int ALICEBLUE = 3;
        public const int WHITE = 4;
        public const int GRAY = 5;
        public const int GREEN = 6;
        public const int LIGHT_GRAY = 7;
        /// <summary>
        /// 静态构造函数
        /// </summary>
        static BrushUtil()
        {
            orangeBrush = new SolidColorBrush(Colors.Orange);
            blackBrush = new SolidColorBrush(Colors.Black);
            limeBrush = new SolidColorBrush(Colors.Lime);
            aliceBrush = new SolidColorBrush(Colors.AliceBlue);
            redBrush = new SolidColorBrush(Colors.Red);
            whiteBrush = new SolidColorBrush(Colors.White);
            grayBrush = new SolidColorBrush(Colors.Gray);
            greenBrush = new SolidColorBrush(Colors.Green);
            greenLinearBrush = new LinearGradientBrush();
            // Relative start and end points make the gradient run straight from the top to the
            // bottom of the control, whatever its size.
            greenLinearBrush.StartPoint = new Point(0.5, 0);
            greenLinearBrush.EndPoint = new Point(0.5, 1);
            // The top stop fades into the darker colour by halfway; the stops at 0.5, 0.75 and 1.0
            // are equal, so the lower half is flat.
            greenLinearBrush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#51b643"), 0.0));
            greenLinearBrush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#307128"), 0.5));
            greenLinearBrush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#307128"), 0.75));
            greenLinearBrush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#307128"), 1.0));

            grayLinearBrush = new LinearGradientBrush();
            grayLinearBrush.StartPoint = new Point(0.5, 0);
            grayLinearBrush.EndPoint = new Point(0.5, 1);
            grayLinearBrush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#696969"), 0.0));
            grayLinearBrush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#4F4F4F"), 0.5));
            grayLinearBrush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#4F4F4F"), 0.75));
            grayLinearBrush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#4F4F4F"), 1.0));

            //limeLinearBrush no used
            lightGrayLinearBrush = new LinearGradientBrush();
            lightGrayLinearBrush.StartPoint = new Point(0.5, 0);
            lightGrayLinearBrush.EndPoint = new Point(0.5, 1);
            lightGrayLinearBrush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#adadad"), 0.0));
            lightGrayLinearBrush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#9e9e9e"), 0.25));
            lightGrayLinearBrush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#808080"), 0.5));
            lightGrayLinearBrush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#6d6f6d"), 0.75));
            lightGrayLinearBrush.GradientStops.Add(new GradientStop((Color)ColorConverter.ConvertFromString("#969696"), 1.0));
        }
        public const int LINEAR_LIME = 8;
        public const int PURE_GRAY = 9;
        public const int ORANGE = 10;
        public const int LEDRED = 11;
        public const int LEDGREEN = 12;
        public const int LIGHT_GREEN = 13;
        public const int TEXT_GRAY = 14;

        /// <summary>
        /// 获取刷的颜色
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static System.Windows.Media.Brush GetBrush(int type)
        {
            // GRAY gives the gradient grayLinearBrush while PURE_GRAY gives the solid grayBrush,
            // and GREEN gives the gradient greenLinearBrush rather than the solid greenBrush. Any
            // unmatched code, for example 15 or -1, falls through to black.
            if (type == BLACK)
                return blackBrush;
            else if (type == RED) //红色
                return redBrush;
            else if (type == LIME) //绿色
                return limeBrush;
            else if (type == ALICEBLUE)  //白色
                return aliceBrush;
            else if (type == WHITE) //白色
                return whiteBrush;
            else if (type == GRAY) //灰色
                return grayLinearBrush;
            else if (type == GREEN)  //绿色2
                return greenLinearBrush;

            else if (type == LIGHT_GRAY)  //曾经的
                return lightGrayLinearBrush;
            else if (type == PURE_GRAY)  //曾经的
                return grayBrush;
            else if (type == ORANGE)
                return orangeBrush;
            else if (type == LEDRED)
                return redBrush;
            else if (type == LEDGREEN)
                return limeBrush;
            else if (type == LIGHT_GREEN)
                return Brushes.LightGreen;
            else if (type == TEXT_GRAY)
                return Brushes.DarkGray;
            else return blackBrush;
        }

        /// <summary>
        /// 改变按钮的颜色
        /// </summary>
        /// <param name="btn"></param>
        /// <param name="flag"></param>
        /// <param name="color"></param>
        public static void FreshBtnColor(Button btn, int flag, int color)
        {

            // Only flag 1 counts as on; any other value shows the gray gradient. Colour codes
            // other than the five below leave the button untouched. For example, flag 1 with RED
            // gives a red background and white text, and flag 0 gives gray with the text still
            // white.
            if (color == RED)
            {
                btn.Background = flag == 1 ? GetBrush(RED) : GetBrush(GRAY);
                btn.Foreground = GetBrush(WHITE);
            }
            else if (color == LIME)
            {
                btn.Background = flag == 1 ? GetBrush(LIME) : GetBrush(GRAY);
            }
            else if (color == GREEN)
            {
                btn.Background = flag == 1 ? GetBrush(GREEN) : GetBrush(GRAY);
            }
            else if (color == GRAY)
            {
                // With GRAY as the colour, the on state is lime, the same as LIME.
                btn.Background = flag == 1 ? GetBrush(LIME) : GetBrush(GRAY);
            }
            else if (color == ORANGE)
            {
                // RED and ORANGE are the only branches that set Foreground; for ORANGE it is black
                // when on and white when off.
                btn.Foreground = flag == 1 ? GetBrush(BLACK) : GetBrush(WHITE);
                btn.Background = flag == 1 ? GetBrush(ORANGE) : GetBrush(GRAY);
            }
        }

        /// <summary>
        /// 改变文本框颜色
        /// </summary>
        /// <param name="btn"></param>
        /// <param name="flag"></param>
        /// <param name="color"></param>
        public static void FreshTextBlockColor(TextBox btn, int flag, int color)
        {
            // Only the TextBox's text colour changes; colour codes other than RED and LIME do
            // nothing, and only flag 1 counts as on.
            if (color == RED)
            {
                btn.Foreground = flag == 1 ? GetBrush(WHITE) : GetBrush(BLACK);
            }
            else if (color == LIME)
            {
                btn.Foreground = flag == 1 ? GetBrush(LIME) : GetBrush(ALICEBLUE);
            }
        }

        /// <summary>
        /// 改变textbox颜色
        /// </summary>
        /// <param name="btn"></param>
        /// <param name="flag"></param>
        /// <param name="color"></param>
        public static void FreshTextBoxColor(Button btn, int flag, int color)
        {
            // Same rule as FreshTextBlockColor but for a Button's text, except that LIME when off
            // turns white instead of alice blue.
            if (color == RED)
            {
                btn.Foreground = flag == 1 ? GetBrush(WHITE) : GetBrush(BLACK);
            }
            else if (color == LIME)
            {
                btn.Foreground = flag == 1 ? GetBrush(LIME) : GetBrush(WHITE);
            }
        }

        /// <summary>
        /// 改变按钮文字颜色
        /// </summary>
        /// <param name="btn"></param>
        /// <param name="flag"></param>
        /// <param name="color"></param>
        public static void FreshBtTextAndColor(ContentControl btn, int flag, int color)
        {
            // The text becomes ON for flag 1 and OFF otherwise, even when the colour code matches
            // neither branch; the LIME branch leaves the foreground as it was.
            if (color == RED)
            {
                btn.Background = flag == 1 ? GetBrush(RED) : GetBrush(ALICEBLUE);
                btn.Foreground = flag == 1 ? GetBrush(WHITE) : GetBrush(BLACK);
            }
            else if (color == LIME)
            {
                btn.Background = flag == 1 ? GetBrush(LIME) : GetBrush(ALICEBLUE);
            }
            btn.Content = flag == 1 ? "ON" : "OFF";
        }

        /// <summary>
        /// 这个是对立颜色
        /// </summary>
        /// <param name="btn"></param>
        /// <param name="flag"></param>
        /// <param name="color"></param>
        public static void FreshBtTextAndColorInvert(Button btn, int flag, int color)
        {
            // Here the flag is read the other way round: 0 means on. For example, flag 0 with RED
            // gives a red background, white text and ON, while flag 1, or any other nonzero value,
            // gives alice blue, black text and OFF.
            if (color == RED)
            {
                btn.Background = flag == 0 ? GetBrush(RED) : GetBrush(ALICEBLUE);
                btn.Foreground = flag == 0 ? GetBrush(WHITE) : GetBrush(BLACK);
            }
            else if (color == LIME)
            {
                btn.Background = flag == 0 ? GetBrush(LIME) : GetBrush(ALICEBLUE);
            }
            else if (color == GREEN)
            {
                // GREEN when off uses the gray gradient here, unlike RED and LIME, which fall back
                // to alice blue.
                btn.Background = flag == 0 ? GetBrush(GREEN) : GetBrush(GRAY);
            }
            btn.Content = flag == 0 ? "ON" : "OFF";
        }

    }
}
