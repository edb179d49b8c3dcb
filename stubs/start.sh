#!/usr/bin/env bash
# Starts the program the way Unity does: the stand-in patch CDN on 127.0.0.1 in the background,
# then the stand-in host that runs InitScript. The HTTP proxy setting points the code's own patch
# address at the CDN. Usage: stubs/start.sh [LIMIT_VERSION]; data stays in .run/ between starts.
set -e
cd "$(dirname "$0")/.."
PORT=${CDN_PORT:-8517}
dotnet build Boot.slnx -v q -nologo
dotnet stubs/Cdn/bin/Debug/net10.0/Cdn.dll .run/cdn "$PORT" "${1:-1}" &
CDN=$!
trap 'kill $CDN' EXIT
until (exec 3<>"/dev/tcp/127.0.0.1/$PORT") 2>/dev/null; do kill -0 $CDN; sleep 0.2; done
http_proxy=http://127.0.0.1:$PORT UNITY_PERSISTENT_DATA_PATH="$PWD/.run/data" dotnet stubs/Host/bin/Debug/net10.0/Host.dll
