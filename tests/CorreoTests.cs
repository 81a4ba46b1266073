/*
 * Checks Correo against an in-process SMTP server started for each test case, whose port the
 * sender is pointed at. Successful sends are read back by parsing the raw received data with
 * MimeKit and comparing sender, recipient, subject, body and decoded attachment contents. Failing
 * sends must rethrow the expected exception, deliver nothing, and leave a matching line at the end
 * of LogEventos.log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using IxroNia.Fw.Net;
using MimeKit;
using netDumbster.smtp;
using Xunit;

namespace IxroNia.Fw.Tests
{
    public class CorreoTests
    {
        private static Correo NuevoCorreo(SimpleSmtpServer servidor)
        {
            return new Correo("localhost", "usuario", "clave", servidor.Configuration.Port, false, "de@example.com");
        }

        [Theory]
        [InlineData(true, 2)]
        [InlineData(false, 0)]
        public void Enviar_EntregaElCorreoConCuerpoYAdjuntos(bool cuerpoHTML, int cantidadAdjuntos)
        {
            using var servidor = SimpleSmtpServer.Start();
            var adjuntos = Enumerable.Range(1, cantidadAdjuntos).Select(i =>
            {
                var ruta = Path.Combine(Path.GetTempPath(), "adjunto" + i + ".txt");
                File.WriteAllText(ruta, "contenido " + i);
                return ruta;
            }).ToList();
            var cuerpo = cuerpoHTML ? "<p>Hola</p>" : "Hola";

            // With zero attachments null is passed rather than an empty list, so the no-attachment
            // path is exercised.
            NuevoCorreo(servidor).Enviar("para@example.com", "Asunto", cuerpo, cuerpoHTML, cantidadAdjuntos > 0 ? adjuntos : null);

            // Opening each file with FileShare.None throws if any handle on it is still open, so
            // this checks that sending released the attachments.
            adjuntos.ForEach(ruta => File.Open(ruta, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Dispose());
            var recibido = Assert.Single(servidor.ReceivedEmail);
            var mensaje = MimeMessage.Load(new MemoryStream(Encoding.UTF8.GetBytes(recibido.Data)));
            Assert.Equal("de@example.com", recibido.FromAddress.Address);
            Assert.Equal("para@example.com", Assert.Single(recibido.ToAddresses).Address);
            Assert.Equal("Asunto", mensaje.Subject);
            // Trim absorbs line breaks that MIME encoding may add around the body.
            Assert.Equal(cuerpo, (cuerpoHTML ? mensaje.HtmlBody : mensaje.TextBody).Trim());
            // Sequence equality compares element by element, so attachments must arrive in the
            // same order as the list passed.
            Assert.Equal(adjuntos.Select(File.ReadAllText), mensaje.Attachments.Cast<MimePart>().Select(p =>
            {
                var contenido = new MemoryStream();
                p.Content.DecodeTo(contenido);
                return Encoding.UTF8.GetString(contenido.ToArray());
            }));
        }

        [Theory]
        [InlineData("no-es-correo", "Asunto", null, typeof(FormatException))]
        [InlineData("para@example.com", "Sin adjunto", "no-existe.txt", typeof(FileNotFoundException))]
        public void Enviar_FallidoSeRegistraYSeRelanza(string destinatario, string asunto, string adjunto, Type tipo)
        {
            using var servidor = SimpleSmtpServer.Start();
            var adjuntos = adjunto == null ? null : new List<string> { adjunto };

            var ex = Assert.Throws(tipo, () => NuevoCorreo(servidor).Enviar(destinatario, asunto, "Cuerpo", false, adjuntos));

            Assert.Equal(0, servidor.ReceivedEmailCount);
            // The log lives in the same base directory LogEventos writes to; the newest line is
            // taken because entries are appended.
            var linea = File.ReadLines(Path.Combine(AppContext.BaseDirectory, "LogEventos.log")).Last();
            // Contains rather than Equal, since each line begins with a timestamp.
            Assert.Contains(typeof(Correo).ToString() + " - " + destinatario + " - " + asunto + " - " + ex.Message, linea);
        }
    }
}
