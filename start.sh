#!/usr/bin/env bash
# Starts the program as a user runs it: builds it and the release step, makes the licence-server
# stand-in's certificate, seals a copy of the program with the stand-in release key and a config
# that points at the stand-in on this machine, starts the stand-in and runs the sealed copy with
# mono. Arguments go to the stand-in, e.g. --blocked KEY. PORT sets its port (default 8443).
set -eu
cd "$(dirname "$0")"
port=${PORT:-8443}
run=bin/start
dotnet build PrivaVio.csproj -nologo -v q
dotnet build tools/Seal -nologo -v q
mkdir -p "$run"
[ -f "$run/cert.pem" ] || openssl req -x509 -newkey rsa:2048 -nodes -days 365 -subj /CN=localhost \
    -keyout "$run/key.pem" -out "$run/cert.pem" 2>/dev/null
pin=$(openssl x509 -in "$run/cert.pem" -outform DER | sha256sum | cut -c1-64 | tr a-f A-F)
printf '[141]=https://localhost:%s/304\n[142]=%s\n' "$port" "$pin" > "$run/config.txt"
rm -f "$run/PrivaVio.exe"
mono tools/Seal/bin/Debug/net48/Seal.exe bin/Debug/net48/PrivaVio.exe "$run/PrivaVio.exe" "$run/config.txt" stubs/release-key.xml
python3 stubs/licence_server.py --port "$port" --cert "$run/cert.pem" --key "$run/key.pem" "$@" &
server=$!
trap 'kill $server' EXIT
mono "$run/PrivaVio.exe"
