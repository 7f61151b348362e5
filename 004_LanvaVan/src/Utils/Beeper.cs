/*
 * Plays tones through the Windows Beep function, with shortcuts for a fixed tone, a short tone at
 * a chosen pitch, and an alarm made of five low-high tone pairs.
 */
using System.Runtime.InteropServices;


namespace LanvaVan.Utils
{
public class Beeper
	{
		[DllImport("kernel32.dll", EntryPoint="Beep")]
		public static extern bool Beep(int freq, int duration);

        public static void Beep()
        {
            Beep(800, 300);
        }

        public static void Beep(int freq)
        {
            Beep(freq, 100);
        }

        public static void AlarmIhhh()
        {
            for (int i = 0; i < 5; i++)
            {
                AlarmIh();
            }
        }

        public static void AlarmIh()
        {
            Beep(100, 100);
            Beep(10000, 10);
        }
    

	}
}
