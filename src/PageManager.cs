/*
 * Registry of the windows (0 = FirstWindow, 1 = MainWindow) and of the pages. changePage builds a
 * page the first time its index is asked for and hands out the same instance afterwards. Indexes:
 * 0-2 are the main window tabs, 3-10 the tabs of the matrix configuration (5 is the full-height
 * one), 15-20 the gain strip and the sub-device pages.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using LanleVio.page;

namespace LanleVio
{
    public class PageManager
    {
        private static PageManager pageManager;

        public const int PAGE_3 = 3, PAGE_15 = 15, PAGE_16 = 16, PAGE_17 = 17, PAGE_19 = 19, PAGE_20 = 20;

        public Dictionary<int, Window> windows = new Dictionary<int, Window>();
        private Dictionary<int, Page> pages = new Dictionary<int, Page>();

        //tab of the main window
        public int pagePos = 0;
        //tab of the matrix configuration; DspPage is shown first
        public int cfgPagePos = PAGE_3;

        private PageManager()
        {
        }

        public static PageManager getInstance()
        {
            if (pageManager == null)
            {
                pageManager = new PageManager();
            }
            return pageManager;
        }

        public void AddWindow(int key, Window w)
        {
            windows[key] = w;
        }

        public Window GetWindow(int key)
        {
            return windows.TryGetValue(key, out Window w) ? w : null;
        }

        public Page changePage(int pos)
        {
            if (pages.TryGetValue(pos, out Page page)) return page;
            switch (pos)
            {
                case 0: page = new DeviceInfoPage(); break;
                case 1: page = new DanteRoutPage(); break;
                case 2: page = new DeviceConfigPage(); break;
                case PAGE_3: page = new DspPage(); break;
                case 4: page = new DuckerPage(); break;
                case 5: page = new SystemPage(); break;
                case 6: page = new FbcPage(); break;
                case 7: page = new AutoMixerPage(); break;
                case 8: page = new DcaGroupPage(); break;
                case 9: page = new MatrixPage(); break;
                case 10: page = new SaveLoadCopyPage(); break;
                case PAGE_15: page = new GainPage(); break;
                case PAGE_16: page = new M800RMPage(); break;
                case PAGE_17: page = new RcPage(); break;
                case PAGE_19: page = new RctPage(); break;
                case PAGE_20: page = new IO822Page(); break;
                default: return null;
            }
            pages[pos] = page;
            return page;
        }
    }
}
