#!/usr/bin/env bash
# Compila todo, inicia los stand-ins de stubs/servidores y corre las pruebas con mono bajo xvfb.
# Necesita root: hace confiable la CA de prueba que firma el certificado TLS de los stand-ins de correo.
set -euo pipefail
raiz=$(cd "$(dirname "$0")/.." && pwd)
cd "$raiz"
trabajo=$(mktemp -d)

dotnet build Util.slnx -nologo -v quiet
[ -d stubs/servidores/node_modules ] || (cd stubs/servidores && npm ci --no-audit --no-fund --loglevel=error)

# Cada CA lleva un nombre propio: el almacén de Mono guarda las CA por el hash de su nombre.
openssl req -x509 -newkey rsa:2048 -nodes -days 2 -subj "/CN=Util Pruebas CA $(date +%s%N)" \
    -keyout "$trabajo/ca.key" -out "$trabajo/ca.crt" 2>/dev/null
openssl req -newkey rsa:2048 -nodes -subj "/CN=localhost" -keyout "$trabajo/servidor.key" -out "$trabajo/servidor.csr" 2>/dev/null
printf 'subjectAltName=DNS:localhost,IP:127.0.0.1\nextendedKeyUsage=serverAuth\n' > "$trabajo/ext.cnf"
openssl x509 -req -in "$trabajo/servidor.csr" -CA "$trabajo/ca.crt" -CAkey "$trabajo/ca.key" -CAcreateserial \
    -days 2 -extfile "$trabajo/ext.cnf" -out "$trabajo/servidor.crt" 2>/dev/null
cp "$trabajo/ca.crt" /usr/local/share/ca-certificates/util-pruebas-ca.crt
update-ca-certificates > "$trabajo/ca.log" 2>&1

export UTIL_BD=$trabajo/pruebas.sqlite UTIL_INDICADORES=$trabajo/indicadores.json UTIL_CERTIFICADOS=$trabajo
node stubs/servidores/servidores.js &
servidores=$!
trap 'kill $servidores 2>/dev/null; rm -rf "$trabajo"' EXIT
for puerto in 14330 18080 2587 2993; do
    for _ in $(seq 100); do (exec 3<>/dev/tcp/127.0.0.1/$puerto) 2>/dev/null && break; sleep 0.2; done
done
kill -0 $servidores  # falla si los stand-ins no partieron (por ejemplo, un puerto ocupado)

paquetes=$(dotnet nuget locals global-packages --list | sed 's/^global-packages: //')
xvfb-run -a mono "$paquetes/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" \
    tests/Util.Tests/bin/Debug/net48/Util.Tests.exe "$@"
