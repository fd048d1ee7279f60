#!/usr/bin/env bash
# Starts the SQL Server stand-in in the background on 127.0.0.1 (port: first argument, else
# $SQLSERVER_PORT, else 1433) unless something already listens there; builds it first when needed.
# Further arguments go to the stand-in (--database FILE, --schema FOLDER). Log: /tmp/norbevex-sqlserver-PORT.log
set -euo pipefail
cd "$(dirname "$0")"
port="${1:-${SQLSERVER_PORT:-1433}}"
shift || true
listening() { (echo > "/dev/tcp/127.0.0.1/$port") 2>/dev/null; }
if listening; then
  echo "SQL Server stand-in: something already listens on 127.0.0.1:$port"
  exit 0
fi
if ! command -v mono >/dev/null 2>&1 || ! ldconfig -p | grep -q libsqlite3.so.0; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete libsqlite3-0 >/dev/null
fi
exe=bin/Debug/net48/SqlServer.exe
if [ ! -f "$exe" ] || [ -n "$(find src SqlServer.csproj App.config -newer "$exe" 2>/dev/null | head -1)" ]; then
  dotnet build SqlServer.csproj -nologo -v q >/dev/null
fi
log="/tmp/norbevex-sqlserver-$port.log"
nohup mono "$exe" --port "$port" "$@" >"$log" 2>&1 &
for _ in $(seq 1 60); do
  if listening; then
    echo "SQL Server stand-in listening on 127.0.0.1:$port (pid $!, log $log)"
    exit 0
  fi
  sleep 0.5
done
echo "SQL Server stand-in did not start; see $log" >&2
exit 1
