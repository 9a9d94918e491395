using System;
using System.IO;

namespace Mivivik.Helpers
{
    /// <summary>
    /// The application's folders. DataPath is the Data folder beside the program unless the
    /// application sets another.
    /// </summary>
    public class AppHelper
    {
        private static readonly AppHelper instance = new AppHelper();

        public static AppHelper Instance
        {
            get { return instance; }
        }

        public string DataPath { get; set; }

        private AppHelper()
        {
            DataPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data");
        }
    }
}
