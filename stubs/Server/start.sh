#!/usr/bin/env bash
# Starts the stand-in web service in the background (sourced by ./test.sh and ./start.sh):
# adds the hosts entry when missing, builds and starts the server, waits until it answers, and
# exports SSL_CERT_FILE (its certificate beside the system's) and SERVER_PID.
grep -q "[[:space:]]winery\.example\b" /etc/hosts || echo "127.0.0.1 winery.example" >> /etc/hosts
dotnet build stubs/Server/Server.csproj -v q -nologo >/dev/null
cert="$(mktemp -d)/winery.example.pem"
log="${SERVER_LOG:-/tmp/nordera-server.log}"
dotnet stubs/Server/bin/Debug/net10.0/Server.dll "$cert" >"$log" 2>&1 &
SERVER_PID=$!
for _ in $(seq 1 120); do
  [ -s "$cert" ] && (exec 3<>/dev/tcp/127.0.0.1/443) 2>/dev/null && break
  kill -0 "$SERVER_PID" 2>/dev/null || { cat "$log"; echo "the stand-in server did not start" >&2; exit 1; }
  sleep 0.5
done
[ -f /etc/ssl/certs/ca-certificates.crt ] && cat /etc/ssl/certs/ca-certificates.crt >> "$cert"
export SSL_CERT_FILE="$cert" SERVER_PID
