/*
 * Stand-ins HTTP en 127.0.0.1 para las pruebas:
 * - la API de indicadores económicos (GET /economy/indicators.json), que entrega el archivo JSON
 *   que indiquen las pruebas (se relee en cada pedido);
 * - el inicio de sesión de Google (OAuth2): /o/oauth2/auth consiente de inmediato por el único
 *   usuario del buzón y redirige a redirect_uri con un código nuevo y el state; /token canjea un
 *   código (authorization_code) o un refresh token (refresh_token) por un access token.
 */
'use strict';
const http = require('http');
const fs = require('fs');
const crypto = require('crypto');

const VIGENCIA_SEGUNDOS = 3600;

function nuevo(prefijo) {
    return prefijo + crypto.randomBytes(16).toString('hex');
}

function responderJson(res, estado, cuerpo) {
    res.writeHead(estado, { 'Content-Type': 'application/json' });
    res.end(JSON.stringify(cuerpo));
}

// tokens: Map de access token a { usuario, vence }, compartido con el correo.
function iniciar(opciones, tokens) {
    const codigos = new Map();
    const refrescos = new Map();

    function emitir(res, usuario, conRefresco) {
        const acceso = nuevo('ya29.');
        tokens.set(acceso, { usuario, vence: Date.now() + VIGENCIA_SEGUNDOS * 1000 });
        const cuerpo = { access_token: acceso, token_type: 'Bearer', expires_in: VIGENCIA_SEGUNDOS, scope: 'https://mail.google.com/' };
        if (conRefresco) {
            cuerpo.refresh_token = nuevo('1//');
            refrescos.set(cuerpo.refresh_token, usuario);
        }
        responderJson(res, 200, cuerpo);
    }

    const servidor = http.createServer((req, res) => {
        const url = new URL(req.url, 'http://127.0.0.1');
        if (req.method === 'GET' && url.pathname === '/economy/indicators.json') {
            fs.readFile(opciones.indicadores, (err, datos) => {
                if (err) return responderJson(res, 404, { status: 'error' });
                res.writeHead(200, { 'Content-Type': 'application/json' });
                res.end(datos);
            });
        } else if (req.method === 'GET' && url.pathname === '/o/oauth2/auth') {
            const p = url.searchParams;
            if (p.get('client_id') !== opciones.clienteId) return responderJson(res, 401, { error: 'invalid_client' });
            const codigo = nuevo('4/');
            codigos.set(codigo, { usuario: opciones.usuarioCorreo, redirect: p.get('redirect_uri') });
            const destino = new URL(p.get('redirect_uri'));
            destino.searchParams.set('code', codigo);
            if (p.get('state') !== null) destino.searchParams.set('state', p.get('state'));
            res.writeHead(302, { Location: destino.toString() });
            res.end();
        } else if (req.method === 'POST' && url.pathname === '/token') {
            let cuerpo = '';
            req.on('data', d => cuerpo += d);
            req.on('end', () => {
                const p = new URLSearchParams(cuerpo);
                if (p.get('client_id') !== opciones.clienteId || p.get('client_secret') !== opciones.clienteSecreto)
                    return responderJson(res, 401, { error: 'invalid_client', error_description: 'Cliente desconocido' });
                if (p.get('grant_type') === 'authorization_code' && codigos.has(p.get('code'))) {
                    const dato = codigos.get(p.get('code'));
                    codigos.delete(p.get('code'));
                    if (dato.redirect === p.get('redirect_uri')) return emitir(res, dato.usuario, true);
                } else if (p.get('grant_type') === 'refresh_token' && refrescos.has(p.get('refresh_token'))) {
                    return emitir(res, refrescos.get(p.get('refresh_token')), false);
                }
                responderJson(res, 400, { error: 'invalid_grant', error_description: 'Código o refresh token desconocido' });
            });
        } else {
            responderJson(res, 404, { error: 'not_found' });
        }
    });
    servidor.listen(opciones.puerto, '127.0.0.1');
    return servidor;
}

module.exports = { iniciar };
