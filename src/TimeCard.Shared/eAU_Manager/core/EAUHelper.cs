using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using eAU_Entity.EntityFramework;

namespace eAU_Manager.core
{
    /// <summary>
    /// Checks of the numbers the eAU requests carry, the file sequence numbers of the data
    /// acceptance offices, and the common data folder the requests and replies are archived in.
    /// </summary>
    public static class EAUHelper
    {
        /// <summary>
        /// The common application data folder (%ProgramData%): the environment variable where it is
        /// set (always on Windows; set it on this machine to point the archives at a folder of its
        /// own), else the system's common application data folder.
        /// </summary>
        public static string ProgramData
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("ProgramData");
                return string.IsNullOrEmpty(folder) ? Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) : folder;
            }
        }

        /// <summary>
        /// A Betriebsnummer (company number of the Federal Employment Agency): eight digits, the
        /// last a check digit: the first seven weighted 1, 2, 1, 2, 1, 2, 1, the digit sums of
        /// the products added, the last digit of the sum.
        /// </summary>
        public static bool CheckCompanyNumber(string companyNumber)
        {
            if (string.IsNullOrEmpty(companyNumber) || companyNumber.Length != 8 || !companyNumber.All(c => c >= '0' && c <= '9'))
                return false;

            int sum = 0;
            for (int i = 0; i < 7; i++)
            {
                sum += DigitSum((companyNumber[i] - '0') * (i % 2 == 0 ? 1 : 2));
            }
            return sum % 10 == companyNumber[7] - '0';
        }

        /// <summary>
        /// A Versicherungsnummer (social insurance number): two digits of the area, the birth
        /// date as DDMMYY, the first letter of the birth name, two digits of the serial number and
        /// a check digit. The letter is written as its two-digit place in the alphabet; the twelve
        /// digits before the check digit are weighted 2, 1, 2, 5, 7, 1, 2, 1, 2, 1, 2, 1, the digit
        /// sums of the products added, the last digit of the sum.
        /// </summary>
        public static bool CheckSVNumber(string svNumber)
        {
            if (string.IsNullOrEmpty(svNumber) || svNumber.Length != 12)
                return false;

            string vsnr = svNumber.ToUpperInvariant();
            char letter = vsnr[8];
            if (letter < 'A' || letter > 'Z')
                return false;
            for (int i = 0; i < 12; i++)
            {
                if (i != 8 && (vsnr[i] < '0' || vsnr[i] > '9'))
                    return false;
            }

            int day = int.Parse(vsnr.Substring(2, 2));
            int month = int.Parse(vsnr.Substring(4, 2));
            if (day < 1 || day > 31 || month < 1 || month > 12)
                return false;

            string digits = vsnr.Substring(0, 8) + (letter - 'A' + 1).ToString("D2") + vsnr.Substring(9, 2);
            int[] weights = { 2, 1, 2, 5, 7, 1, 2, 1, 2, 1, 2, 1 };
            int sum = 0;
            for (int i = 0; i < 12; i++)
            {
                sum += DigitSum((digits[i] - '0') * weights[i]);
            }
            return sum % 10 == vsnr[11] - '0';
        }

        private static int DigitSum(int value)
        {
            int sum = 0;
            for (; value > 0; value /= 10)
                sum += value % 10;
            return sum;
        }

        /// <summary>
        /// The next file sequence number (Dateifolgenummer) of the files to a data acceptance
        /// office: one more than the last (tblFILESEQUENCENUMBER), 1 for the first file and after
        /// 999999, six digits. The count is kept in the context and saved with the request that
        /// uses it.
        /// </summary>
        public static string GetNextFileSequenceNo(string acceptancePoint, eAU_TIMECARDEntities db)
        {
            tblFILESEQUENCENUMBER sequence = db.tblFILESEQUENCENUMBERs.Local.FirstOrDefault(t => t.Acceptancepoint == acceptancePoint)
                ?? db.tblFILESEQUENCENUMBERs.FirstOrDefault(t => t.Acceptancepoint == acceptancePoint);

            if (sequence == null)
            {
                sequence = new tblFILESEQUENCENUMBER() { Acceptancepoint = acceptancePoint, FilesequenceNumber = 0 };
                db.tblFILESEQUENCENUMBERs.Add(sequence);
            }

            sequence.FilesequenceNumber = sequence.FilesequenceNumber >= 999999 ? 1 : sequence.FilesequenceNumber + 1;
            return sequence.FilesequenceNumber.ToString("D6");
        }

        /// <summary>
        /// Takes back the number GetNextFileSequenceNo raised in the context, for an office that
        /// gets no file, so the numbers of the files sent stay without gaps.
        /// </summary>
        public static void TakeBackFileSequenceNo(string acceptancePoint, eAU_TIMECARDEntities db)
        {
            var sequence = db.Entry(db.tblFILESEQUENCENUMBERs.Local.First(t => t.Acceptancepoint == acceptancePoint));
            sequence.State = sequence.State == EntityState.Added ? EntityState.Detached : EntityState.Unchanged;
        }

        /// <summary>
        /// Deletes the files of a run that is rolled back; a file that is already gone is skipped.
        /// </summary>
        public static void DeleteFiles(IEnumerable<string> files)
        {
            foreach (string file in files)
            {
                if (System.IO.File.Exists(file))
                {
                    System.IO.File.Delete(file);
                }
            }
        }
    }
}
