#!/usr/bin/env bash
# Starts the authorization server: builds it (001_NorbeVexAuthorizationServerContr/site is the site),
# starts the SQL Server stand-in, and serves the site with fastcgi-mono-server4 behind nginx on
# 127.0.0.1. Port: first argument, else $AUTHSERVER_PORT, else 8081 (the TormeLia web application's
# AuthServerURI; fastcgi-mono-server4 listens on that port plus 1000). Logs: /tmp/authserver-*.log
set -euo pipefail
root="$(cd "$(dirname "$0")" && pwd)"
port="${1:-${AUTHSERVER_PORT:-8081}}"
site="$root/001_NorbeVexAuthorizationServerContr/site"
run="/tmp/authserver-$port"
if ! command -v nginx >/dev/null 2>&1 || ! command -v fastcgi-mono-server4 >/dev/null 2>&1; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq nginx-light mono-fastcgi-server4 >/dev/null
fi
dotnet build "$root/001_NorbeVexAuthorizationServerContr/NorbeVex.AuthorizationServer.csproj" -nologo -v q >/dev/null
"$root/stubs/SqlServer/start.sh"
mkdir -p "$run"
if [ -f "$run/fastcgi.pid" ]; then kill "$(cat "$run/fastcgi.pid")" 2>/dev/null || true; fi
if [ -f "$run/nginx.pid" ]; then kill "$(cat "$run/nginx.pid")" 2>/dev/null || true; sleep 0.5; fi
fcgi=$((port + 1000))
nohup fastcgi-mono-server4 --applications=/:"$site" --socket=tcp:127.0.0.1:$fcgi \
  >"/tmp/authserver-fastcgi-$port.log" 2>&1 &
echo $! > "$run/fastcgi.pid"
cat > "$run/nginx.conf" <<CONF
pid $run/nginx.pid;
error_log /tmp/authserver-nginx-$port.log;
events {}
http {
  access_log off;
  client_body_temp_path $run;
  fastcgi_temp_path $run;
  server {
    listen 127.0.0.1:$port;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME $site\$fastcgi_script_name;
      fastcgi_pass 127.0.0.1:$fcgi;
    }
  }
}
CONF
nginx -c "$run/nginx.conf" -p "$run"
for _ in $(seq 1 120); do
  (echo > "/dev/tcp/127.0.0.1/$fcgi") 2>/dev/null && break
  sleep 0.5
done
echo "Authorization server: http://127.0.0.1:$port/"
