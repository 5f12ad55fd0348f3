/*
 * Stand-in de SQL Server para las pruebas: habla TDS 7.4 sin cifrado (lo que habla SqlClient de
 * Mono) en 127.0.0.1 y entrega el trabajo con los datos a SQLite (better-sqlite3). Sirve solo lo
 * que llaman ConsultaBD, Email y S_ConexionBD: LOGIN7, lotes SQL, RPC (procedimientos por nombre y
 * sp_executesql), transacciones locales y los objetos propios que crea al partir (vista
 * getUsuariosOauth, procedimientos setUsuariosOauth, clearTokensOauth y BuscarCualquierColumna,
 * usuario usuarioapp). Los nombres de tres partes (DatosComunes.dbo.X) se leen como X.
 */
'use strict';
const net = require('net');
const Database = require('better-sqlite3');

const COLACION = Buffer.from([0x09, 0x04, 0xd0, 0x00, 0x34]); // Latin1_General, página 1252
const TAMANO_PAQUETE = 4096;
const T = { BIT: 0x68, INT: 0x26, BIGINT: -0x26, FLT: 0x6d, FECHA: 0x6f, NVARCHAR: 0xe7 };

class ErrorSql extends Error {
    constructor(numero, mensaje, clase) {
        super(mensaje);
        this.numero = numero;
        this.clase = clase || 16;
    }
}

// ---------- Escritura de tokens ----------
class Salida {
    constructor() { this.partes = []; }
    u8(v) { const b = Buffer.alloc(1); b.writeUInt8(v); this.partes.push(b); return this; }
    u16(v) { const b = Buffer.alloc(2); b.writeUInt16LE(v); this.partes.push(b); return this; }
    u32(v) { const b = Buffer.alloc(4); b.writeUInt32LE(v >>> 0); this.partes.push(b); return this; }
    i32(v) { const b = Buffer.alloc(4); b.writeInt32LE(v); this.partes.push(b); return this; }
    i64(v) { const b = Buffer.alloc(8); b.writeBigInt64LE(BigInt(v)); this.partes.push(b); return this; }
    buf(b) { this.partes.push(b); return this; }
    bvarchar(s) { s = String(s); return this.u8(s.length).buf(Buffer.from(s, 'utf16le')); }
    usvarchar(s) { s = String(s); return this.u16(s.length).buf(Buffer.from(s, 'utf16le')); }
    // Token con largo de 2 bytes delante.
    conLargo(token, llenar) {
        const interno = new Salida();
        llenar(interno);
        const cuerpo = interno.bytes();
        return this.u8(token).u16(cuerpo.length).buf(cuerpo);
    }
    bytes() { return Buffer.concat(this.partes); }
}

const DONE_MORE = 0x1, DONE_ERROR = 0x2, DONE_COUNT = 0x10;

function done(s, token, estado, filas) {
    s.u8(token).u16(estado | (filas !== undefined ? DONE_COUNT : 0)).u16(0).i64(filas || 0);
}

function errorToken(s, e) {
    s.conLargo(0xaa, t => t.i32(e.numero).u8(1).u8(e.clase).usvarchar(e.message).bvarchar('SQLPRUEBAS').bvarchar('').i32(1));
}

function envchange(s, tipo, nuevo, anterior) {
    s.conLargo(0xe3, t => {
        t.u8(tipo);
        for (const v of [nuevo, anterior]) {
            if (Buffer.isBuffer(v)) t.u8(v.length).buf(v);
            else t.bvarchar(v);
        }
    });
}

// ---------- Tipos de columnas y valores ----------
function tipoDeclarado(decl, valor) {
    const t = (decl || '').toLowerCase();
    if (t.startsWith('bit')) return T.BIT;
    if (t.startsWith('bigint')) return T.BIGINT;
    if (/^(tinyint|smallint|int)/.test(t)) return T.INT;
    if (/date|time/.test(t)) return T.FECHA;
    if (/^(decimal|numeric|float|real|money|double)/.test(t)) return T.FLT;
    if (t) return T.NVARCHAR;
    if (typeof valor === 'number') return !Number.isInteger(valor) ? T.FLT : Math.abs(valor) < 2 ** 31 ? T.INT : T.BIGINT;
    return T.NVARCHAR;
}

const BASE_1900 = Date.UTC(1900, 0, 1);

function aFecha(v) {
    const texto = String(v).trim().replace(' ', 'T');
    return new Date(/[zZ]|[+-]\d\d:\d\d$/.test(texto) ? texto : texto + 'Z');
}

function textoFecha(d) {
    return d.toISOString().replace('T', ' ').replace('Z', '');
}

function colMetadata(s, columnas) {
    s.u8(0x81).u16(columnas.length);
    for (const c of columnas) {
        s.u32(0).u16(0x0001).u8(Math.abs(c.tipo));
        if (c.tipo === T.NVARCHAR) s.u16(8000).buf(COLACION);
        else s.u8(c.tipo === T.BIT ? 1 : c.tipo === T.INT ? 4 : 8);
        s.bvarchar(c.nombre);
    }
}

function fila(s, columnas, valores) {
    s.u8(0xd1);
    columnas.forEach((c, i) => {
        const v = valores[i];
        if (v === null || v === undefined) {
            if (c.tipo === T.NVARCHAR) s.u16(0xffff); else s.u8(0);
            return;
        }
        switch (c.tipo) {
            case T.BIT: s.u8(1).u8(Number(v) ? 1 : 0); break;
            case T.INT: s.u8(4).i32(Number(v)); break;
            case T.BIGINT: s.u8(8).i64(v); break;
            case T.FLT: { const b = Buffer.alloc(8); b.writeDoubleLE(Number(v)); s.u8(8).buf(b); break; }
            case T.FECHA: {
                const ms = aFecha(v).getTime() - BASE_1900;
                const dias = Math.floor(ms / 86400000);
                s.u8(8).i32(dias).u32(Math.round((ms - dias * 86400000) * 0.3));
                break;
            }
            default: {
                const b = Buffer.from(String(v), 'utf16le');
                s.u16(b.length).buf(b);
            }
        }
    });
}

// ---------- Lectura de peticiones ----------
class Entrada {
    constructor(b) { this.b = b; this.p = 0; }
    fin() { return this.p >= this.b.length; }
    u8() { return this.b.readUInt8(this.p++); }
    u16() { const v = this.b.readUInt16LE(this.p); this.p += 2; return v; }
    u32() { const v = this.b.readUInt32LE(this.p); this.p += 4; return v; }
    bytes(n) { const v = this.b.subarray(this.p, this.p + n); this.p += n; return v; }
    texto(caracteres) { return this.bytes(caracteres * 2).toString('utf16le'); }
    bvarchar() { return this.texto(this.u8()); }
    saltarEncabezados() { this.p += this.b.readUInt32LE(this.p); }
}

// Lee TYPE_INFO y el valor de un parámetro RPC.
function leerParametro(e) {
    const nombre = e.bvarchar().replace(/^@/, '');
    e.u8();
    const tipo = e.u8();
    let valor;
    switch (tipo) {
        case 0xe7: case 0xef: case 0xa7: case 0xaf: case 0xa5: {
            const maximo = e.u16();
            if (tipo !== 0xa5) e.bytes(5);
            let datos;
            if (maximo === 0xffff) {
                const total = e.b.readBigUInt64LE(e.p); e.p += 8;
                if (total === 0xffffffffffffffffn) { datos = null; }
                else {
                    const trozos = [];
                    for (let n = e.u32(); n > 0; n = e.u32()) trozos.push(e.bytes(n));
                    datos = Buffer.concat(trozos);
                }
            } else {
                const n = e.u16();
                datos = n === 0xffff ? null : e.bytes(n);
            }
            valor = datos === null ? null
                : tipo === 0xa5 ? datos
                : datos.toString(tipo === 0xe7 || tipo === 0xef ? 'utf16le' : 'latin1');
            break;
        }
        case 0x68: case 0x26: case 0x6d: case 0x6f: {
            e.u8();
            const n = e.u8();
            const d = e.bytes(n);
            if (n === 0) valor = null;
            else if (tipo === 0x68) valor = d[0] ? 1 : 0;
            else if (tipo === 0x26) valor = n === 8 ? Number(d.readBigInt64LE()) : n === 4 ? d.readInt32LE() : n === 2 ? d.readInt16LE() : d[0];
            else if (tipo === 0x6d) valor = n === 8 ? d.readDoubleLE() : d.readFloatLE();
            else valor = n === 8
                ? textoFecha(new Date(BASE_1900 + d.readInt32LE(0) * 86400000 + Math.round(d.readUInt32LE(4) / 0.3)))
                : textoFecha(new Date(BASE_1900 + d.readUInt16LE(0) * 86400000 + d.readUInt16LE(2) * 60000));
            break;
        }
        default:
            throw new ErrorSql(8016, 'Tipo de parámetro no soportado por el stand-in: 0x' + tipo.toString(16));
    }
    return { nombre, valor };
}

// ---------- SQL ----------
// Separa un lote en sentencias, poniendo aparte execute as, revert y set ansi_nulls.
function sentencias(sql) {
    const marcado = sql
        .replace(/\bexec(?:ute)?\s+as\s+user\s*=\s*'(?:[^']|'')*'/gi, m => ';' + m + ';')
        .replace(/\brevert\b/gi, ';revert;')
        .replace(/\bset\s+ansi_nulls\s+(?:on|off)\b/gi, m => ';' + m + ';');
    const lista = [];
    let actual = '', comilla = false, corchete = false;
    for (const ch of marcado) {
        if (ch === "'" && !corchete) comilla = !comilla;
        else if (ch === '[' && !comilla) corchete = true;
        else if (ch === ']' && !comilla) corchete = false;
        if (ch === ';' && !comilla && !corchete) { lista.push(actual); actual = ''; }
        else actual += ch;
    }
    lista.push(actual);
    return lista.map(x => x.trim()).filter(x => x);
}

function sinEsquema(nombre) {
    return nombre.replace(/\b\w+\.dbo\.|\bdbo\./gi, '');
}

function errorDeSqlite(err) {
    if (err instanceof ErrorSql) return err;
    const m = err.message;
    let r = /no such (?:table|view): (\S+)/.exec(m);
    if (r) return new ErrorSql(208, "Invalid object name '" + r[1] + "'.");
    if (/UNIQUE constraint failed/.test(m)) return new ErrorSql(2627, 'Violation of PRIMARY KEY constraint. Cannot insert duplicate key. (' + m + ')', 14);
    r = /no such column: (\S+)/.exec(m);
    if (r) return new ErrorSql(207, "Invalid column name '" + r[1] + "'.");
    return new ErrorSql(102, m, 15);
}

class Conexion {
    constructor(servidor, socket) {
        this.servidor = servidor;
        this.socket = socket;
        this.db = null;
        this.usuario = null;
        this.ansiNulls = true;
        this.pendiente = Buffer.alloc(0);
        this.mensaje = [];
        this.transaccion = 0n;
        socket.on('data', d => this.recibir(d));
        socket.on('error', () => { });
        socket.on('close', () => { if (this.db) this.db.close(); });
    }

    // Junta los paquetes hasta el de fin de mensaje y atiende el mensaje completo.
    recibir(datos) {
        this.pendiente = Buffer.concat([this.pendiente, datos]);
        while (this.pendiente.length >= 8 && this.pendiente.length >= this.pendiente.readUInt16BE(2)) {
            const largo = this.pendiente.readUInt16BE(2);
            const tipo = this.pendiente[0], fin = this.pendiente[1] & 1;
            this.mensaje.push(this.pendiente.subarray(8, largo));
            this.pendiente = this.pendiente.subarray(largo);
            if (fin) this.atender(tipo, Buffer.concat(this.mensaje.splice(0)));
        }
    }

    enviar(tipo, cuerpo) {
        for (let p = 0, n = 1; p < cuerpo.length || p === 0; n++) {
            const trozo = cuerpo.subarray(p, p + TAMANO_PAQUETE - 8);
            p += trozo.length;
            const h = Buffer.alloc(8);
            h[0] = tipo; h[1] = p >= cuerpo.length ? 1 : 0;
            h.writeUInt16BE(8 + trozo.length, 2); h[6] = n & 0xff;
            this.socket.write(Buffer.concat([h, trozo]));
            if (p >= cuerpo.length) break;
        }
    }

    atender(tipo, cuerpo) {
        try {
            switch (tipo) {
                case 0x12: return this.prelogin();
                case 0x10: return this.login(cuerpo);
                case 0x01: return this.lote(cuerpo);
                case 0x03: return this.rpc(cuerpo);
                case 0x0e: return this.transaccionPedida(cuerpo);
                case 0x06: { const s = new Salida(); done(s, 0xfd, 0x20); return this.enviar(4, s.bytes()); }
                default: this.socket.destroy();
            }
        } catch (err) {
            const s = new Salida();
            errorToken(s, errorDeSqlite(err));
            done(s, 0xfd, DONE_ERROR);
            this.enviar(4, s.bytes());
        }
    }

    prelogin() {
        // VERSION, ENCRYPTION (no soportado), INSTOPT, MARS
        const opciones = [[0, Buffer.from([16, 0, 0x07, 0xd0, 0, 0])], [1, Buffer.from([2])], [2, Buffer.from([0])], [4, Buffer.from([0])]];
        const encabezado = [];
        let posicion = opciones.length * 5 + 1;
        for (const [id, dato] of opciones) {
            const h = Buffer.alloc(5);
            h[0] = id; h.writeUInt16BE(posicion, 1); h.writeUInt16BE(dato.length, 3);
            encabezado.push(h);
            posicion += dato.length;
        }
        this.enviar(4, Buffer.concat([...encabezado, Buffer.from([0xff]), ...opciones.map(o => o[1])]));
    }

    login(b) {
        const campo = (pos) => b.subarray(b.readUInt16LE(pos), b.readUInt16LE(pos) + b.readUInt16LE(pos + 2) * 2);
        const usuario = campo(40).toString('utf16le');
        const clave = Buffer.from(campo(44).map(x => { x ^= 0xa5; return ((x & 0x0f) << 4) | (x >> 4); })).toString('utf16le');
        const base = campo(68).toString('utf16le') || 'master';
        if (usuario !== this.servidor.usuario || clave !== this.servidor.clave)
            throw new ErrorSql(18456, "Login failed for user '" + usuario + "'.", 14);
        const s = new Salida();
        this.db = new Database(this.servidor.archivo, { timeout: 0 });
        envchange(s, 1, base, 'master');
        envchange(s, 7, COLACION, Buffer.alloc(0));
        envchange(s, 4, String(TAMANO_PAQUETE), String(TAMANO_PAQUETE));
        s.conLargo(0xad, t => t.u8(1).buf(Buffer.from([0x74, 0, 0, 4])).bvarchar('Microsoft SQL Server').buf(Buffer.from([16, 0, 0x07, 0xd0])));
        done(s, 0xfd, 0);
        this.enviar(4, s.bytes());
    }

    lote(b) {
        const e = new Entrada(b);
        e.saltarEncabezados();
        const s = new Salida();
        this.ejecutarLote(s, e.texto((b.length - e.p) / 2), {}, 0xfd);
        this.enviar(4, s.bytes());
    }

    // Ejecuta un lote y escribe sus resultados; el último DONE va sin DONE_MORE.
    ejecutarLote(s, sql, parametros, tokenDone) {
        const resultados = [];
        let error = null;
        try {
            for (const sentencia of sentencias(sql))
                this.ejecutarSentencia(sentencia, parametros, resultados);
        } catch (err) {
            error = errorDeSqlite(err);
        }
        resultados.forEach((r, i) => {
            const mas = i < resultados.length - 1 || error || tokenDone !== 0xfd ? DONE_MORE : 0;
            if (r.columnas) {
                colMetadata(s, r.columnas);
                for (const f of r.filas) fila(s, r.columnas, f);
            }
            done(s, tokenDone, mas, r.columnas ? r.filas.length : r.cambios);
        });
        if (error) {
            errorToken(s, error);
            if (tokenDone === 0xfd) done(s, 0xfd, DONE_ERROR);
        } else if (!resultados.length && tokenDone === 0xfd) {
            done(s, 0xfd, 0);
        }
        return error;
    }

    ejecutarSentencia(sql, parametros, resultados) {
        let m = /^exec(?:ute)?\s+as\s+user\s*=\s*'((?:[^']|'')*)'$/i.exec(sql);
        if (m) {
            const usuario = m[1].replace(/''/g, "'");
            if (!this.db.prepare('select 1 from UsuariosBD where Nombre = ?').get(usuario))
                throw new ErrorSql(15517, 'Cannot execute as the database principal because the principal "' + usuario + '" does not exist, this type of principal cannot be impersonated, or you do not have permission.');
            this.usuario = usuario;
            return;
        }
        if (/^revert$/i.test(sql)) { this.usuario = null; return; }
        m = /^set\s+ansi_nulls\s+(on|off)$/i.exec(sql);
        if (m) { this.ansiNulls = m[1].toLowerCase() === 'on'; return; }

        sql = sinEsquema(sql);
        m = /^(\s*select\s+)top\s*\(?\s*(\d+)\s*\)?\s+([\s\S]*)$/i.exec(sql);
        if (m) sql = m[1] + m[3] + ' limit ' + m[2];
        if (!this.ansiNulls) sql = sql.replace(/(=|<>|!=)\s*null\b/gi, (x, op) => op === '=' ? 'is null' : 'is not null');

        const stmt = this.db.prepare(sql);
        const usados = {};
        for (const [, nombre] of sql.matchAll(/@(\w+)/g))
            if (nombre in parametros) usados[nombre] = parametros[nombre];
        const args = Object.keys(usados).length ? [usados] : [];
        if (stmt.reader) {
            const filas = stmt.raw(true).all(...args);
            const columnas = stmt.columns().map((c, i) => ({
                nombre: c.name,
                tipo: tipoDeclarado(c.type, filas.length ? filas.find(f => f[i] !== null)?.[i] : null)
            }));
            resultados.push({ columnas, filas });
        } else {
            const info = stmt.run(...args);
            resultados.push(/^\s*(insert|update|delete)/i.test(sql) ? { cambios: info.changes } : {});
        }
    }

    rpc(b) {
        const e = new Entrada(b);
        e.saltarEncabezados();
        const largo = e.u16();
        const nombre = largo === 0xffff ? { 10: 'sp_executesql' }[e.u16()] : e.texto(largo);
        e.u16();
        const parametros = [];
        while (!e.fin()) parametros.push(leerParametro(e));
        const porNombre = {};
        for (const p of parametros) porNombre[p.nombre] = p.valor;

        const s = new Salida();
        let error;
        const clave = sinEsquema(nombre || '').toLowerCase();
        if (clave === 'sp_executesql') {
            error = this.ejecutarLote(s, parametros[0].valor, porNombre, 0xff);
        } else if (this.servidor.procedimientos[clave]) {
            const ansi = this.ansiNulls;
            try {
                const sql = this.servidor.procedimientos[clave](this, porNombre);
                if (sql) error = this.ejecutarLote(s, sql, {}, 0xff);
            } catch (err) {
                error = errorDeSqlite(err);
                errorToken(s, error);
            }
            this.ansiNulls = ansi;
        } else {
            error = new ErrorSql(2812, "Could not find stored procedure '" + nombre + "'.");
            errorToken(s, error);
        }
        s.u8(0x79).i32(error ? -6 : 0);
        done(s, 0xfe, error ? DONE_ERROR : 0);
        this.enviar(4, s.bytes());
    }

    transaccionPedida(b) {
        const e = new Entrada(b);
        e.saltarEncabezados();
        const pedido = e.u16();
        const s = new Salida();
        const descriptor = (n) => { const d = Buffer.alloc(8); d.writeBigUInt64LE(n); return d; };
        if (pedido === 5) {
            this.db.exec('begin');
            this.transaccion = ++this.servidor.ultimaTransaccion;
            envchange(s, 8, descriptor(this.transaccion), Buffer.alloc(0));
        } else if (pedido === 7 || pedido === 8) {
            if (this.db.inTransaction) this.db.exec(pedido === 7 ? 'commit' : 'rollback');
            envchange(s, pedido === 7 ? 9 : 10, Buffer.alloc(0), descriptor(this.transaccion));
            this.transaccion = 0n;
        } else {
            throw new ErrorSql(3903, 'Pedido de transacción no soportado por el stand-in: ' + pedido);
        }
        done(s, 0xfd, 0);
        this.enviar(4, s.bytes());
    }
}

// Objetos propios del servidor.
const ESQUEMA = `
create table if not exists UsuariosBD (Nombre varchar(128) primary key);
insert or ignore into UsuariosBD values ('usuarioapp');
create table if not exists UsuariosOauth ([Nombre Usuario] varchar(200) primary key, [Client ID] varchar(200),
    [Access Token] varchar(4000), [Refresh Token] varchar(4000), [Timestamp UTC] datetime);
create view if not exists getUsuariosOauth as
    select [Nombre Usuario], [Access Token], [Refresh Token], [Timestamp UTC] from UsuariosOauth;
`;

const PROCEDIMIENTOS = {
    setusuariosoauth(c, p) {
        if (!p.NOMBREUSUARIO) throw new ErrorSql(50000, 'Debe indicar el nombre de usuario del correo');
        c.db.prepare(`insert into UsuariosOauth values (@NOMBREUSUARIO, @CLIENTID, @ACCESSTOKEN, @REFRESHTOKEN, @TIMESTAMPUTC)
            on conflict ([Nombre Usuario]) do update set [Client ID] = excluded.[Client ID], [Access Token] = excluded.[Access Token],
            [Refresh Token] = excluded.[Refresh Token], [Timestamp UTC] = excluded.[Timestamp UTC]`).run(p);
    },
    cleartokensoauth(c) {
        c.db.prepare('delete from UsuariosOauth').run();
    },
    // Filas de @tabla donde alguna columna contiene el término, con la vigencia, los filtros, el
    // top 200 y el orden pedidos, ejecutada como @ejecutarCOMO. El término llega con sus
    // comillas ya duplicadas, como lo pega el SQL dinámico.
    buscarcualquiercolumna(c, p) {
        const tabla = sinEsquema(p.tabla);
        const columnas = c.db.prepare('select * from ' + tabla + ' limit 0').columns().map(x => x.name);
        const condicion = columnas.map(x => '[' + x + "] like '%" + p.buscarTermino + "%'").join(' or ');
        return (p.ANSI_NULLS ? '' : 'set ansi_nulls off; ') + (p.ejecutarCOMO || '') +
            ' select ' + (p.top200 ? 'top 200 ' : '') + '* from ' + tabla + ' where (' + condicion + ')' +
            (p.vigente || '') + ' ' + (p.filtrosAdicionales || '') + ' ' + (p.orderBy || '') + (p.ejecutarCOMO ? ' revert' : '');
    }
};

function iniciar(opciones) {
    const db = new Database(opciones.archivo);
    db.pragma('journal_mode = WAL');
    db.exec(ESQUEMA);
    db.close();
    const servidor = Object.assign({ procedimientos: PROCEDIMIENTOS, ultimaTransaccion: 0n }, opciones);
    const tcp = net.createServer(socket => new Conexion(servidor, socket));
    tcp.listen(opciones.puerto, '127.0.0.1');
    return tcp;
}

module.exports = { iniciar };
