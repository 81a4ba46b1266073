#:project ../src
// Sends a mail through the SMTP server on localhost:2525: recipient, subject, body, then attachment paths.
using System.Linq;
using IxroNia.Fw.Net;

var correo = new Correo("localhost", "usuario", "clave", 2525, false, "de@example.com");
correo.Enviar(args[0], args[1], args[2], false, args.Skip(3).ToList());
