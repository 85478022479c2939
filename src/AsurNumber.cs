/*
 * Holds a year and a number parsed from text like "year-number" and writes them back in the same
 * form. It hands out sequence numbers that restart at 1 when the year changes. Until Parse
 * succeeds, both parts stay 0.
 */
using System;

namespace IS.GTNExpert.DAL.SMEV
{
    public class AsurNumber
    {
        private int year { get; set; }
        private int number { get; set; }

        /// <summary>
        /// Returns false for blank input or when splitting on '-' gives other than two parts. A
        /// part that Int32.Parse rejects ends in ApplicationException, not false. For example,
        /// "12-5" sets year 12 and number 5.
        /// </summary>
        public bool Parse(string s)
        {
            try
            {
                if (!String.IsNullOrWhiteSpace(s))
                {
                    string[] x = s.Split('-');
                    if (x.Length == 2)
                    {
                        year = Int32.Parse(x[0]);
                        number = Int32.Parse(x[1]);
                        return true;
                    }
                }
                return false;
            }
            catch
            {
                throw new ApplicationException("Ошибка при разборе строки номера АСУР!");
            }
        }

        public override string ToString()
        {
            return String.Format("{0}-{1}", year, number);
        }

        /// <summary>
        /// Changes the stored pair: from 12-5, passing 12 returns 6, and passing 13 returns 1.
        /// </summary>
        public int GetNextNumber(int currentYear)
        {
            if (year == currentYear)//если год тот же, значит увеличиваем номер
                number++;
            else//год другой - начинаем отсчет заново
            {
                year = currentYear;
                number = 1;
            }
            return number;
        }      
    }
}
