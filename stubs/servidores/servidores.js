/*
 * Inicia los stand-ins de las pruebas, todos en 127.0.0.1: SQL Server (tds.js), la API de
 * indicadores y el inicio de sesión de Google (http.js) y el correo de Gmail (correo.js).
 * Uso: node servidores.js   (las variables de entorno de abajo cambian lo que se indica)
 */
'use strict';
const os = require('os');
const path = require('path');

const e = process.env;
const tokens = new Map();
const opciones = {
    archivo: e.UTIL_BD || path.join(os.tmpdir(), 'util-pruebas.sqlite'),
    usuario: e.UTIL_BD_USUARIO || 'sa',
    clave: e.UTIL_BD_CLAVE || 'Clave.Pruebas1',
    indicadores: e.UTIL_INDICADORES || path.join(os.tmpdir(), 'indicadores.json'),
    certificados: e.UTIL_CERTIFICADOS,
    clienteId: e.UTIL_CLIENTE_ID || 'cliente-pruebas.apps.googleusercontent.com',
    clienteSecreto: e.UTIL_CLIENTE_SECRETO || 'secreto-pruebas',
    usuarioCorreo: e.UTIL_USUARIO_CORREO || 'usuario@pruebas.cl'
};

require('./tds').iniciar(Object.assign({ puerto: 14330 }, opciones));
require('./http').iniciar(Object.assign({ puerto: 18080 }, opciones), tokens);
if (opciones.certificados)
    require('./correo').iniciar(Object.assign({ puertoSmtp: 2587, puertoImap: 2993 }, opciones), tokens);
console.log('Stand-ins listos');
