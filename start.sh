#!/usr/bin/env bash
# Starts the program with everything it needs from stubs/: s3rver seeded from stubs/bucket, the
# access-control and SMTP stand-ins, then the example host on this terminal. Quitting the example
# stops the servers.
set -euo pipefail
cd "$(dirname "$0")"
[ -d stubs/node_modules ] || npm ci --prefix stubs
dotnet build -v q -nologo example/Example.csproj >/dev/null
dotnet build -v q -nologo stubs/Servers/Servers.csproj >/dev/null
data=$(mktemp -d)
trap 'kill $(jobs -p) 2>/dev/null; rm -rf "$data"' EXIT
stubs/node_modules/.bin/s3rver -d "$data/s3" -a 127.0.0.1 -p 4568 -s >/dev/null &
until node stubs/seed-bucket.mjs http://127.0.0.1:4568 >/dev/null 2>&1; do sleep 0.5; done
dotnet stubs/Servers/bin/Debug/net10.0/Servers.dll --access-port 5081 --smtp-port 2525 --users stubs/Servers/users.json &
export WELVERA_S3_URL=http://127.0.0.1:4568 WELVERA_ACCESS_URL=http://127.0.0.1:5081/ \
  WELVERA_SMTP_HOST=127.0.0.1 WELVERA_SMTP_PORT=2525 WELVERA_BROADCAST=127.0.0.1 WELVERA_DATA="$data/app"
sleep 1
dotnet example/bin/Debug/net10.0/Example.dll
