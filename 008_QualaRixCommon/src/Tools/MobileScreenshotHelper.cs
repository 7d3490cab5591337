/*
 * Takes a screenshot from an Android device or emulator through the Java ddmlib debug bridge and
 * turns it into a WPF BitmapSource. The constructor starts the bridge. GetMobileScreen then calls
 * ConnectMobile, which picks a target device from the fixed option array. getDeviceImage reads
 * that device's frame buffer, copies it pixel by pixel into a GDI+ Bitmap and converts the result.
 * The chosen device, landscape flag and file path are kept in fields, so device selection must run
 * before each capture.
 */
using System;
using java.awt.image;
using com.android.ddmlib;
using java.util;
using java.lang;
using com.sun.corba.se.impl.activation;
using QualaRix.Common.Data;
using System.Drawing;
using System.Windows.Media.Imaging;
using QualaRix.Common.Butler;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows;
using System.ComponentModel;
using QualaRix.Common.Logger;
using sun.io;

namespace QualaRix.Common.Tools
{
    public class MobileScreenshotHelper
    {
        /// <summary>
        /// 移动设备接口
        /// </summary>
        IDevice target = null;
        /// <summary>
        /// 文件绝对路径
        /// </summary>
        String filepath;
        /// <summary>
        /// 横屏标记
        /// </summary>
        bool landscape = false;
        /// <summary>
        /// 初始化模拟器控制桥
        /// </summary>
        AndroidDebugBridge bridge = null;
        private static MobileScreenshotHelper instance;
        private ByteToCharASCII byteToCharAscii;
        private ORBD orbd;
        /// <summary>
        /// 单例模式
        /// </summary>
        public static MobileScreenshotHelper Instance
        {
            get
            {
                // The first access creates the shared object, which starts the debug bridge. Later
                // accesses return that same object.
                if (instance == null)
                {
                    instance = new MobileScreenshotHelper();
                }
                return instance;
            }
        }
        /// <summary>
        /// 参数组
        /// </summary>
        String[] args = new String[] { "-d", "sreen.png" };
        /// <summary>
        /// The bridge is started here, once per object. ConnectMobile returns early if the bridge
        /// is still null.
        /// </summary>
        public MobileScreenshotHelper()
        {
            initDebugBridge();
        }
        private void initDebugBridge()
        {
            if (bridge == null)
            {
                // The library is initialised only while no bridge exists, and false turns off
                // debugger support.
                AndroidDebugBridge.init(false /* debugger support */);
            }
            if (bridge == null || !bridge.isConnected())
            {
                
                // Creates a bridge using the "adb" program name. true forces a new bridge instead
                // of reusing an existing one, so a missing or disconnected bridge is replaced.
                bridge = AndroidDebugBridge.createBridge("adb", true/* force new bridge*/);
            }
            else
            {
                return;
            }
        }
        /// <summary>
        /// 接收mobile设备
        /// </summary>
        /// <param name="device">移动设备接口</param>
        /// <param name="filepath">文件绝对路径</param>
        /// <param name="landscape">横屏标记</param>
        /// <returns>Bitmap对象</returns>
        private BitmapSource getDeviceImage(IDevice device, String filepath, bool landscape)
        {
            RawImage rawImage;
            try
            {
                // Any ddmlib failure while reading the frame buffer terminates the whole bridge
                // and returns null. Captures made after that will also fail until a new bridge is
                // created.
                rawImage = device.getScreenshot();
            }
            catch (java.util.concurrent.TimeoutException)
            {
                printAndExit("Unable to get frame buffer: timeout", true /* terminate */);
                return null;
            }
            catch (java.lang.Exception io)
            {
                printAndExit("Unable to get frame buffer: " + io.getMessage(), true /* terminate */);
                return null;
            }
            if (rawImage == null)
            {
                return null;
            }
            if (landscape)
            {
                // Rotation swaps width and height, so this must happen before the Bitmap below is
                // sized from rawImage.
                rawImage = rawImage.getRotated();
            }
            Bitmap image = new Bitmap(rawImage.width, rawImage.height);
            int index = 0;
            // Bytes per pixel come from bits per pixel divided by 8. For 32 bpp the step is 4, so
            // the third pixel is read at byte offset 8.
            int IndexInc = rawImage.bpp >> 3;
            for (int y = 0; y < rawImage.height; y++)
            {
                for (int x = 0; x < rawImage.width; x++)
                {
                    int value = rawImage.getARGB(index);
                    index += IndexInc;
                    // Pixels are copied row by row in the same order the index advances. This
                    // keeps the byte offset aligned with (x, y).
                    image.SetPixel(x, y, ParseColor(value));
                }//end for x
            }//end for y

            // The GDI+ Bitmap is only an intermediate image; callers receive the WPF BitmapSource.
            return ChangeBitmapToImageSource(image);
        }
        /// <summary>
        /// 获取手机图片
        /// </summary>
        /// <returns>BitmapSource对象，为null表示获取失败</returns>
        public BitmapSource GetMobileScreen()
        {
            BitmapSource result = null;
            ConnectMobile();
            if (target != null)
            {
                result = getDeviceImage(target, filepath, landscape);
            }
            return result;
        }
        /// <summary>
        /// 转RGB色
        /// </summary>
        /// <param name="color">输入色</param>
        /// <returns>RGB色</returns>
        private Color ParseColor(int color)
        {
            // Only the low 24 bits are used, and FromArgb with three arguments makes the colour
            // opaque. For example, 0x80336699 gives r=0x33, g=0x66, b=0x99 with full alpha.
            int b = color & 0xFF;
            int g = (color >> 8) & 0xFF;
            int r = (color >> 16) & 0xFF;
            return Color.FromArgb(r, g, b);
        }
        /// <summary>
        /// 转换addImage类型
        /// </summary>
        /// <param name="bitmap">Bitmap数据类型</param>
        /// <returns>Bitmap数据类型</returns>
        public static BitmapSource ChangeBitmapToImageSource(Bitmap bitmap)
        {
            // GetHbitmap creates a separate GDI bitmap handle that the caller owns. It has to be
            // deleted after the BitmapSource is built, or the handle and its memory stay
            // allocated.
            IntPtr myImagePtr = bitmap.GetHbitmap();

            BitmapSource result = Imaging.CreateBitmapSourceFromHBitmap(myImagePtr,
                 IntPtr.Zero, Int32Rect.Empty,
                 System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            //释放图片句柄，释放所有与之相关的内存
            if (!DeleteObject(myImagePtr))
            {
                // The parameterless Win32Exception reads the last Win32 error, which the
                // SetLastError import setting keeps for DeleteObject.
                throw new Win32Exception();
            }
            return result;
        }
        /// <summary>
        /// API删除对象，释放所有与之相关的内存
        /// </summary>
        /// <param name="hObject">图片句柄</param>
        /// <returns></returns>
        [DllImport("gdi32.dll", EntryPoint = "DeleteObject", SetLastError = true)]
        private static extern bool DeleteObject(IntPtr hObject);

        private void printAndExit(String message, bool terminate)
        {
            if (terminate)
            {
                // With terminate true, the whole debug bridge is shut down.
                AndroidDebugBridge.terminate();
            }
        }

        private void printUsageAndQuit()
        {
            return;
        }
        /// <summary>
        /// 连接模拟器
        /// </summary>

        public void ConnectMobile()
        {
            //1.捕获当前连接的设备信息  
            if (bridge == null)
            {
                // When there is no bridge, target keeps whatever value it already had.
                return;
            }
            // The target is cleared before the search. Any path below that finds no device leaves
            // it null, and GetMobileScreen then returns null.
            target = null;

            bool option_d = false;
            bool option_e = false;
            String option_s = null;
            if (args.Length == 0)
            {
                instance.printUsageAndQuit();
            }
            int nextArg = 0;
            // The options are read like a command line: -d picks a real device, -e an emulator, -s
            // a serial number and -l landscape, and any other token is the file path. With the
            // built-in array this gives -d plus a path.
            do
            {
                String argument = args[nextArg++];
                if ("-d".Equals(argument))
                {
                    if (option_e || option_s != null)
                    {
                        instance.printAndExit("-d conflicts with -e and -s", false);
                    }
                    option_d = true;
                }
                else if ("-e".Equals(argument))
                {
                    if (option_d || option_s != null)
                    {
                        instance.printAndExit("-e conflicts with -d and -s", false);
                    }
                    option_e = true;
                }
                else if ("-s".Equals(argument))
                {
                    if (nextArg == args.Length)
                    {
                        instance.printAndExit("Missing serial number after -s", false);
                    }
                    if (option_d || option_e)
                    {
                        instance.printAndExit("-s conflicts with -d and -e", false);
                    }
                    // -s uses the next entry as the serial number, so the index moves forward
                    // twice.
                    option_s = args[nextArg++];

                }
                else if ("-l".Equals(argument))
                {
                    instance.landscape = true;
                }
                else
                {
                    // A plain token is taken as the file path. It is expected to be the last
                    // entry.
                    instance.filepath = argument;
                    if (nextArg < args.Length)
                    {
                        instance.printAndExit("Too many arguments!", false);
                    }
                }
            } while (nextArg < args.Length);

            if (instance.filepath == null)
            {
                instance.printUsageAndQuit();
            }
            int count = 0;
            // The code polls every 100 ms until the bridge has its first device list. After 101
            // sleeps, about 10 s, it gives up with target still null.
            while (bridge.hasInitialDeviceList() == false)
            {
                try
                {
                    Thread.sleep(100);
                    count++;
                }
                catch (InterruptedException)
                {
                }
                // let's not wait > 10 sec.
                if (count > 100)
                {
                    return;
                }
            }

            // now get the devices
            IDevice[] devices = bridge.getDevices();
            if (devices.Length == 0)
            {
                // With no devices at all, the bridge is terminated.
                instance.printAndExit("No devices found!", true);
            }
            if (option_e || option_d)
            {
                foreach (IDevice d in devices)
                {
                    // isEmulator() is compared with the -e flag. With -d, only real devices match;
                    // with -e, only emulators match. If several match, the bridge is terminated
                    // and the last match still becomes the target.
                    if (d.isEmulator() == option_e)
                    {
                        if (instance.target != null)
                        {
                            if (option_e)
                            {
                                instance.printAndExit("Error: more than one emulator launched!", true);
                            }
                            else
                            {
                                instance.printAndExit("Error: more than one device connected!", true);
                            }
                        }
                        instance.target = d;
                    }
                }
                return;
            }
            if (option_s != null)
            {
                foreach (IDevice d in devices)
                {
                    // The serial number must match exactly. If none matches, target stays null.
                    if (option_s.Equals(d.getSerialNumber()))
                    {
                        instance.target = d;
                        return;
                    }
                }
                return;
            }
            // no required target
            if (devices.Length > 1)
            {
                // Without an option and with several devices, the bridge is terminated, but the
                // first listed device is still chosen below.
                instance.printAndExit("Error: more than one emulator or device available!", true);
            }
            instance.target = devices[0];
            return;
            
        }

    }
}
