/*
 * Stand-in de los servidores de correo de Gmail para las pruebas, en 127.0.0.1: SMTP con STARTTLS
 * (smtp-server) e IMAP con TLS al conectar (hoodiecrow-imap), ambos con AUTH XOAUTH2. Solo aceptan
 * un access token que el stand-in del inicio de sesión emitió para ese usuario y que no ha
 * vencido. Cada mensaje aceptado por SMTP se agrega al INBOX del buzón.
 */
'use strict';
const fs = require('fs');
const path = require('path');
const { SMTPServer } = require('smtp-server');
const hoodiecrow = require('hoodiecrow-imap');

function iniciar(opciones, tokens) {
    const vigente = (token, usuario) => {
        const dato = tokens.get(token);
        return !!dato && dato.usuario === usuario && dato.vence > Date.now();
    };
    const credenciales = {
        key: fs.readFileSync(path.join(opciones.certificados, 'servidor.key')),
        cert: fs.readFileSync(path.join(opciones.certificados, 'servidor.crt'))
    };

    // hoodiecrow compara con users[usuario].xoauth2.accessToken: se le entrega el último token
    // vigente del usuario.
    const xoauth2 = {};
    Object.defineProperty(xoauth2, 'accessToken', {
        get: () => [...tokens.keys()].reverse().find(t => vigente(t, opciones.usuarioCorreo)) || null
    });
    const imap = hoodiecrow({
        secureConnection: true,
        credentials: credenciales,
        plugins: ['SASL-IR', 'XOAUTH2', 'UIDPLUS'],
        users: { [opciones.usuarioCorreo]: { xoauth2 } },
        storage: { INBOX: { messages: [] }, '': { separator: '/', folders: {} } }
    });
    imap.listen(opciones.puertoImap, '127.0.0.1');

    const smtp = new SMTPServer(Object.assign({
        authMethods: ['XOAUTH2'],
        logger: false,
        onAuth(auth, session, callback) {
            if (auth.method === 'XOAUTH2' && vigente(auth.accessToken, auth.username))
                return callback(null, { user: auth.username });
            callback(null, { data: { status: '401', schemes: 'bearer', scope: 'https://mail.google.com/' } });
        },
        onData(stream, session, callback) {
            const trozos = [];
            stream.on('data', d => trozos.push(d));
            stream.on('end', () => {
                imap.appendMessage('INBOX', [], new Date(), Buffer.concat(trozos).toString('binary'));
                callback();
            });
        }
    }, credenciales));
    smtp.listen(opciones.puertoSmtp, '127.0.0.1');
    return { imap, smtp };
}

module.exports = { iniciar };
