/*
 * Sends one email through an SMTP server using the host, port, SSL flag, credentials and sender
 * address captured at construction. The constructor also creates a logger, and Enviar builds the
 * message, attaches files, sends it with a fresh client, and on any failure logs recipient,
 * subject and error before rethrowing.
 */
using System;
using System.Collections.Generic;
using System.Net.Mail;
using IxroNia.Fw.Common;

namespace IxroNia.Fw.Net
{
    public class Correo
    {
        public LogEventos l;

        public string SmtpHost { get; set; }
        public int SmtpPort { get; set; }
        public bool HabilitarSsl { get; set; }
        public string Usuario { get; set; }
        public string Contrasenia { get; set; }
        public string MailAdressFrom { get; set; }

        public Correo(string smtpHost, string usuario, string contrasenia, int smtpPort, bool habilitarSsl, string mailAdressFrom)
        {
            SmtpHost = smtpHost;
            Usuario = usuario;
            Contrasenia = contrasenia;
            SmtpPort = smtpPort;
            HabilitarSsl = habilitarSsl;
            MailAdressFrom = mailAdressFrom;
            // GetType gives the runtime type, so a derived class logs under its own name.
            l = new LogEventos(this.GetType().ToString());
        }

        public void Enviar(string mailDestinatario, string asunto, string cuerpo, bool cuerpoHTML, List<String> adjuntos = null)
        {
            try
            {
                // The message is disposed when the try block ends, which releases the opened
                // attachment files.
                using var mailMessage = new MailMessage(MailAdressFrom, mailDestinatario);

                mailMessage.Subject = asunto;
                mailMessage.Body = cuerpo;
                mailMessage.IsBodyHtml = cuerpoHTML;
                if (adjuntos != null)
                {
                    foreach (var adjunto in adjuntos)
                    {
                        // Each entry is treated as a file path; a missing file throws here, before
                        // anything is sent, and is logged.
                        mailMessage.Attachments.Add(new Attachment(adjunto));
                    }
                }
                var credenciales = new System.Net.NetworkCredential(Usuario, Contrasenia);
                using var smtpClient = new System.Net.Mail.SmtpClient()
                {
                    Port = SmtpPort,
                    DeliveryMethod = System.Net.Mail.SmtpDeliveryMethod.Network,
                    UseDefaultCredentials = false,
                    Host = SmtpHost,
                    Credentials = credenciales,
                    EnableSsl = HabilitarSsl
                };
                smtpClient.Send(mailMessage);
            }
            catch (Exception ex)
            {
                // A null InnerException concatenates as an empty string.
                l.EscribirLog(mailDestinatario + " - " + asunto + " - " + ex.Message + " - " + ex.InnerException);
                // Rethrowing keeps the original stack trace, so callers still see the failure.
                throw;
            }
        }
    }
}
