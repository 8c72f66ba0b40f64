/*
 * Draw helper of the feedback canceller page, the counterpart of DrawerFFT: drawEQ hands the filters
 * of the current device that are in use (filter status not CLOSED) to the FBCFFTDraw control, each
 * converted by Device.paramOfFBCEQ, and the control redraws its curve.
 */
using System.Collections.Generic;
using Lib.Controls.FFTControl;
using LanleVio.bean;

namespace LanleVio.common
{
    public class FBCDrawFFT
    {
        private FBCFFTDraw fbcControl;
        private DeviceManager devManager;

        public FBCDrawFFT(FBCFFTDraw fbcDraw)
        {
            fbcControl = fbcDraw;
            devManager = DeviceManager.getInstance();
        }

        public void drawEQ()
        {
            Device device = devManager.GetMainDev(devManager.curDevPos);
            List<Lib.Controls.EQParam> eqs = new List<Lib.Controls.EQParam>();
            for (int i = 0; i < device.fbc.m_eqEdit.Length; i++)
            {
                if (device.fbc.filterStatus[i] != (int)LedStatus.CLOSED)
                    eqs.Add(device.paramOfFBCEQ(i));
            }
            fbcControl.setEQParams(eqs);
        }
    }
}
