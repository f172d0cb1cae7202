using System;

namespace CaldaVan.CommonUtil
{
    /// <summary>
    /// Log used by the drivers. Each line goes to standard output; a host may override Write.
    /// </summary>
    public class LoggerBase
    {
        public virtual void Write(string line)
        {
            Console.WriteLine(line);
        }
    }
}
