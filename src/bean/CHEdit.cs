/*
 * Holds the settings of one audio channel: polarity, mute, delay, gain, a fixed array of EQ bands
 * and two LimitEdit blocks. CopyChData copies another channel into the objects this one already
 * owns.
 */
using FFT;
using Lib.Controls;
using System;

namespace LanleVio.bean
{
    [Serializable]
    public class CHEdit
    {
        public int invert;

        public int chMute;

        public int delayPower;

        public int delayTime;

        public int sensitivityindex;

        public int chGain = 0xA0;

        public FFT.EQParam[] m_eqEdit;

        public LimitEdit gateExpData;

        public LimitEdit dynLimitData;

        public int DC48VFlag = 1;

        public int eqAll_bypas;

        public int link;

        /// <summary>
        /// eqMax sets the number of EQ bands. Every band and both LimitEdit objects are created
        /// here, so CopyChData can fill them without null checks.
        /// </summary>
        public CHEdit(int eqMax)
        {
            m_eqEdit = new FFT.EQParam[eqMax];
            for (int i = 0; i < eqMax; i++)
            {
                m_eqEdit[i] = new FFT.EQParam();
            }
            gateExpData = new LimitEdit();
            dynLimitData = new LimitEdit();
        }

        /// <summary>
        /// Keeps this channel's own EQ and LimitEdit objects and fills them from otherCh. The loop
        /// runs over this channel's band count, so otherCh needs at least as many bands.
        /// </summary>
        public void CopyChData(CHEdit otherCh)
        {
            invert = otherCh.invert;
            chGain = otherCh.chGain;
            chMute = otherCh.chMute;
            delayPower = otherCh.delayPower;
            delayTime = otherCh.delayTime;
            DC48VFlag = otherCh.DC48VFlag;
            sensitivityindex = otherCh.sensitivityindex;
            eqAll_bypas = otherCh.eqAll_bypas;
            gateExpData.copyLimitData(otherCh.gateExpData);
            dynLimitData.copyLimitData(otherCh.dynLimitData);
            for (int i = 0; i < m_eqEdit.Length; i++)
            {
                m_eqEdit[i].copyFromEq(otherCh.m_eqEdit[i]);
            }
        }
    }
}
