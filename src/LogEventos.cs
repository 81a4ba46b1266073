using System;
using System.IO;

namespace IxroNia.Fw.Common
{
    /// <summary>
    /// Appends each entry as one line to LogEventos.log in the program's base directory.
    /// </summary>
    public class LogEventos
    {
        private readonly string origen;

        public LogEventos(string origen)
        {
            this.origen = origen;
        }

        /// <summary>
        /// Writes the date and time, the origin and the message, joined by " - ".
        /// </summary>
        public void EscribirLog(string mensaje)
        {
            var ruta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LogEventos.log");
            File.AppendAllText(ruta, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " - " + origen + " - " + mensaje + Environment.NewLine);
        }
    }
}
