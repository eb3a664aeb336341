using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace WelleRia
{
    /// <summary>
    /// Универсальный идентификатор паспорта
    /// </summary>
    public static class Uin
    {
        public static long Add(long id, int num)
        {
            // Writes num into the bits from bit 48 up. It first clears bit 63 and the bits num
            // covers, so higher bits stay as they were. Example: num 5 clears bits 48–50 and 63,
            // then sets bits 48 and 50. A num of zero or less returns id unchanged.
            if (num <= 0) return id;
            if (num < 4)
            {
                id &= 0x7FFC_FFFF_FFFF_FFFF;
                id |= (long)num << 48;
            }
            else if (num < 8)
            {
                id &= 0x7FF8_FFFF_FFFF_FFFF;
                id |= (long)num << 48;
            }
            else if (num < 16)
            {
                id &= 0x7FF0_FFFF_FFFF_FFFF;
                id |= (long)num << 48;
            }
            else if (num < 32)
            {
                id &= 0x7FE0_FFFF_FFFF_FFFF;
                id |= (long)num << 48;
            }
            else if (num < 64)
            {
                id &= 0x7FC0_FFFF_FFFF_FFFF;
                id |= (long)num << 48;
            }
            else if (num < 128)
            {
                id &= 0x7F80_FFFF_FFFF_FFFF;
                id |= (long)num << 48;
            }
            else if (num < 256)
            {
                id &= 0x7F00_FFFF_FFFF_FFFF;
                id |= (long)num << 48;
            }
            else if (num < 512)
            {
                id &= 0x7E00_FFFF_FFFF_FFFF;
                id |= (long)num << 48;
            }
            else if (num < 1024)
            {
                id &= 0x7C00_FFFF_FFFF_FFFF;
                id |= (long)num << 48;
            }
            else if (num < 2048)
            {
                id &= 0x7800_FFFF_FFFF_FFFF;
                id |= (long)num << 48;
            }
            else if (num < 4096)
            {
                id &= 0x7000_FFFF_FFFF_FFFF;
                id |= (long)num << 48;
            }
            else if (num < 8192)
            {
                id &= 0x6000_FFFF_FFFF_FFFF;
                id |= (long)num << 48;
            }
            else id |= (long)num << 48;

            return id;
        }
        
        private static int currNum = 0;

        private static Random r=new Random(Environment.TickCount);
        /// <summary>
        /// Новый уникальный номер: время в миллисекундах, сдвинутое на 16 бит, счётчик в младших 16 битах и случайные старшие биты
        /// </summary>
        public static long NewUin
        {
            get
            {
                int n, rb;
                DateTime dt;
                lock(uinLocker)
                { 
                    System.Threading.Interlocked.Increment(ref currNum);
                    // The counter wraps to 0 on reaching 0xFFFF, so n stays within 0..0xFFFE and
                    // fits the low 16 bits.
                    System.Threading.Interlocked.CompareExchange(ref currNum, 0, 0xFFFF);
                    n = currNum;

                    dt = DateTime.UtcNow;
                    // Next excludes its upper bound, so rb is 0..62 and bit 63 is never set here.
                    rb = r.Next(0, 63);
                }
                // The year offset from 2000 is folded (an offset of 74 becomes 24) and the date is
                // moved to that year. This keeps milliseconds since year 1 below 2^41, so after
                // the 16-bit shift they stay clear of the random bits 57–62.
                int year = dt.Year - 2000;
                if (year > 50) year -= 50;
                DateTime fromD = dt.AddYears((dt.Year * -1) + year);
                long un = (fromD.Ticks / 10000);
                un <<= 16;
                un |= (uint)n;
                un |= (long)rb << 57;
                if (un < 0) un &= long.MaxValue;
                return un;
            }
        }

        public static int NewID4
        {
            get
            {
                TimeSpan ts = DateTime.Now - fromDate;
                // Whole seconds since fromDate in local time; an int spans about 68 years.
                int n = (int)(ts.Ticks / (TimeSpan.TicksPerSecond));
                if (n < 0) n &= int.MaxValue;
                return n;
            }
        }

        public static long NewPropID(int propNum)
        {
            DateTime dt;
            long un;
            lock (uinLocker)
            {
                // This counter is shared with NewUin, so it is read and reset under its lock.
                System.Threading.Interlocked.Increment(ref currNum);
                while (true)
                {
                    dt = DateTime.UtcNow;
                    // Milliseconds since the start of the current year are below 2^35, so after 28
                    // bits of shifting the result stays below bit 63.
                    DateTime fromD = dt.AddYears((dt.Year * -1) + 1);
                    un = (fromD.Ticks / 10000);
                    un <<= 13;
                    // From 0x1FFF on (NewUin counts up to 0xFFFE) the counter resets to 0 and the
                    // loop waits 1 ms, so the restarted count gets a later millisecond.
                    if (currNum < 0b1_1111_1111_1111)
                    {
                        break;
                    }
                    currNum = 0;
                    System.Threading.Thread.Sleep(1);
                }
                un |= currNum;
            }
            // Layout: milliseconds << 28, counter << 15, propNum in the low 15 bits. propNum must
            // be 0..0x7FFF.
            un <<= 15;
            un |= propNum;
            return un;
        }

        public static long EmptyUin = 0;

        private static object uinLocker = new object();

        private static DateTime fromDate = DateTime.ParseExact("01.01.2022", "dd.MM.yyyy", DateTimeFormatInfo.InvariantInfo);
        /// <summary>
        /// Разобрать строку
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static long FromString(string s)
        {
            if (String.IsNullOrEmpty(s) || s == "0") return Uin.EmptyUin;
            if (!Regex.IsMatch(s, @"\A\b[0-9a-fA-F]+\b\Z")) return Uin.EmptyUin;  // не 16ричная строка
            long n;
            // A 16-character string, as AsString writes it, is read as hex in either case. Any
            // other accepted string is read as decimal, and a failed parse yields 0.
            if (s.Length == 16)
                long.TryParse(s, System.Globalization.NumberStyles.HexNumber, CultureInfo.CurrentCulture, out n);
            else
                long.TryParse(s, out n);
            return n;
        }
        /// <summary>
        /// Строка в виде 16 HEX цифр
        /// </summary>
        /// <param name="n"></param>
        /// <returns></returns>
        public static string AsString(this long n)
        {
            // Left-pads to 16 digits, so 255 gives 00000000000000FF. Negative values already have
            // 16 digits.
            string s = n.ToString("X").ToUpper();
            while (s.Length < 16)
            {
                s = "0" + s;
            }
            return s;
        }
        /// <summary>
        /// Строка в виде 16 HEX цифр
        /// </summary>
        /// <param name="n"></param>
        /// <returns></returns>
        public static string HexString(this long n)
        {
            // Gives the same output as AsString.
            string s = n.ToString("X").ToUpper();
            while (s.Length < 16)
            {
                s = "0" + s;
            }
            return s;
        }
    }
}
