/*
 * Holds WPF helpers for the matrix UI: an attached brush for pressed buttons, a Button subclass
 * with its own default style, and DrawerFFT, which feeds equalizer band parameters into a data
 * generator and redraws an FFTDrawer. DrawerFFT builds one ten-band generator in its constructor
 * and reuses it for every draw. Each draw first pushes band parameters, using flat ones for
 * bypassed bands, unless the control supports multiple lines. It then binds the generator to the
 * control and calls Redraw. The single-band calls set drawone and moveIndex, while drawEQ clears
 * drawone and binds all ten bands.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using FFT;
using Lib.Controls;
using EQParam = FFT.EQParam;
using LanleVio.bean;
using Application = System.Windows.Application;
using Path = System.Windows.Shapes.Path;

namespace LanleVio.common
{
    public class ButtonBrush
    {
        /// <summary>
        /// The default is null, so GetButtonPressBackground returns null for any element that never
        /// had the brush set.
        /// </summary>
        public static readonly DependencyProperty ButtonPressBackgroundProperty =
        DependencyProperty.RegisterAttached("ButtonPressBackground",
        typeof(Brush), typeof(ButtonBrush),
        new PropertyMetadata(null));
        public static void SetButtonPressBackground(DependencyObject element, Brush value)
        {
            element.SetValue(ButtonPressBackgroundProperty, value);
        }

        public static Brush GetButtonPressBackground(DependencyObject element)
        {
            return (Brush)element.GetValue(ButtonPressBackgroundProperty);
        }
    }

    /// <summary>
    /// FFT绘制控制类
    /// </summary>
    class DrawerFFT
    {
        private FFT.XChannelFFTDataGenerator chanlDataGenerator;
        private ChannelManager chManager;
        private FFT.FFTDrawer fftControl;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="dEqNum">插件数量</param>
        /// <param name="fft">FFTDrawer控件</param>
        public DrawerFFT(int dEqNum, FFT.FFTDrawer fft)
        {
            if (fft == null)
                MessageBox.Show("fftDrawer cannot be null");

            chManager = ChannelManager.getInstance();
            fftControl = fft;

            // The first argument, 10, matches the ten bands that drawEQ loops over with indices 0
            // to 9.
            chanlDataGenerator = new FFT.XChannelFFTDataGenerator(10, Final.FreqTable, Final.EqGain, 100);
        }

        /// <summary>
        /// 绘制单个EQ的FFT曲线
        /// </summary>
        /// <param name="device">设备实例</param>
        /// <param name="chindex">通道序列</param>
        /// <param name="eindex">EQ序列</param>
        /// <param name="drawone">是否单EQ绘制：默认为true</param>
        public void drawOneEQ(Device device, int chindex, int eindex, bool drawone = true)
        {
            chManager = ChannelManager.getInstance();
            // When the control supports multiple lines, no parameters are pushed here. Only the
            // adapter binding and the redraw run.
            if (!fftControl.isSupportMutiLine)
            {
                // A ByPass value of 0 draws the band's real curve unless the whole EQ is bypassed.
                // Otherwise paramOfFlatEQ is pushed, so the band appears flat.
                if (device.m_ChanelEdit[chindex].m_eqEdit[eindex].ByPass == 0 && device.m_ChanelEdit[chindex].eqAll_bypas == 0)
                    chanlDataGenerator.setEQParam(device.paramOfEQ(eindex, chindex), eindex, fftControl);
                else
                    chanlDataGenerator.setEQParam(device.paramOfFlatEQ(eindex, chindex), eindex, fftControl);
            }
            chanlDataGenerator.setOneFFTAdapter(fftControl, eindex);
            fftControl.drawone = true;
            fftControl.isDrawWave = true; //是否显示实时波形
            // Only band indices 8 and 9 turn isdrawwave2 off. For indices 0 to 7 it keeps whatever
            // value it already had.
            if(eindex > 7)fftControl.isdrawwave2 = false;
            fftControl.moveIndex = eindex;
            ((CommControl)fftControl).Redraw();
        }

        /// <summary>
        /// 绘制单个通道的全部EQ的FFT曲线
        /// </summary>
        /// <param name="device">设备实例</param>
        /// <param name="eindex">EQ序列</param>
        /// <param name="eq">EQ参数</param>
        /// <param name="drawone">是否为单EQ绘制，默认单EQ绘制</param>
        public void drawOneEQ(Device device, int eindex, EQParam eq, bool drawone = true)
        {
            // This follows the same steps as the overload above, but the bypass flag and the curve
            // come from the passed EQParam rather than from device.m_ChanelEdit.
            chManager = ChannelManager.getInstance();
            if (!fftControl.isSupportMutiLine)
            {
                if (eq.ByPass == 0)
                    chanlDataGenerator.setEQParam(device.paramOfEQ(eindex, eq), eindex, fftControl);
                else
                    chanlDataGenerator.setEQParam(device.paramOfFlatEQ(eindex, eq), eindex, fftControl);
            }
                
            chanlDataGenerator.setOneFFTAdapter(fftControl, eindex);
            fftControl.drawone = true;
            fftControl.isDrawWave = true; //是否显示实时波形
            if(eindex > 7)fftControl.isdrawwave2 = false;
            fftControl.moveIndex = eindex;
            ((CommControl)fftControl).Redraw();
        }

        /// <summary>
        /// 收缩显示最小EQ
        /// </summary>
        /// <param name="flag"></param>
        public void ResetShowLessEQ(bool flag)
        {
            fftControl.ResetShowLessEQ(flag);
        }

        /// <summary>
        /// 绘制全部通道的FFT值
        /// </summary>
        /// <param name="device"></param>
        /// <param name="chnum"></param>
        public void drawEQ(Device device, int chnum)
        {
            chManager = ChannelManager.getInstance();

            if (!fftControl.isSupportMutiLine)
            {
            // When eqAll_bypas is 0, each band's own ByPass chooses between the real and the flat
            // parameters.
            if (device.m_ChanelEdit[chnum].eqAll_bypas == 0)
            {
                for (int i = 0; i < 10; i++)
                {
                    if (device.m_ChanelEdit[chnum].m_eqEdit[i].ByPass == 0)
                        chanlDataGenerator.setEQParam(device.paramOfEQ(i, chnum), i, fftControl);
                    else
                        chanlDataGenerator.setEQParam(device.paramOfFlatEQ(i, chnum), i, fftControl);
                }
            }
            else
            {
                // When eqAll_bypas is nonzero, all ten bands get paramOfFlatEQ and the per-band ByPass
                // flags are not read.
                for (int i = 0; i < 10; i++)
                    chanlDataGenerator.setEQParam(device.paramOfFlatEQ(i, chnum), i, fftControl);

            }
            }

            // drawone is cleared and setFFTAdapter is used instead of setOneFFTAdapter, so the
            // control draws every band together rather than highlighting one.
            fftControl.drawone = false;
            chanlDataGenerator.setFFTAdapter(fftControl);
            ((CommControl)fftControl).Redraw();
        }
    }

    public class VerButton : System.Windows.Controls.Button
    {
        public VerButton()
        {
            // Every new VerButton starts with Activited set to false through the
            // AttachedPropButton helper.
            AttachedPropButton.SetActivited(this, false);
        }

        static VerButton()
        {
            // Overriding DefaultStyleKey makes WPF look up a style keyed to VerButton rather than
            // reusing the Button style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(VerButton), new FrameworkPropertyMetadata(typeof(VerButton)));
        }
    }
}
