#!/usr/bin/env bash
# Serves a web application of this tree on 127.0.0.1: builds its project, starts the SQL Server
# stand-in, and serves its site folder with fastcgi-mono-server4 (on the port plus 1000) behind
# nginx (on the port). Installs nginx-light and mono-fastcgi-server4 when missing.
# Usage: serve-site.sh NAME PROJECT SITE PORT LABEL (paths relative to the repository root).
# Logs: /tmp/NAME-*.log
set -euo pipefail
root="$(cd "$(dirname "$0")" && pwd)"
name="$1"; project="$2"; site="$root/$3"; port="$4"; label="$5"
run="/tmp/$name-$port"
if ! command -v nginx >/dev/null 2>&1 || ! command -v fastcgi-mono-server4 >/dev/null 2>&1; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq nginx-light mono-fastcgi-server4 >/dev/null
fi
dotnet build "$root/$project" -nologo -v q >/dev/null
"$root/stubs/SqlServer/start.sh"
mkdir -p "$run"
if [ -f "$run/fastcgi.pid" ]; then kill "$(cat "$run/fastcgi.pid")" 2>/dev/null || true; fi
if [ -f "$run/nginx.pid" ]; then kill "$(cat "$run/nginx.pid")" 2>/dev/null || true; sleep 0.5; fi
fcgi=$((port + 1000))
# From the site's folder: the sites' ApplicationDirectoryPath setting "." names it.
cd "$site"
nohup fastcgi-mono-server4 --applications=/:"$site" --socket=tcp:127.0.0.1:$fcgi \
  >"/tmp/$name-fastcgi-$port.log" 2>&1 &
echo $! > "$run/fastcgi.pid"
cat > "$run/nginx.conf" <<CONF
pid $run/nginx.pid;
error_log /tmp/$name-nginx-$port.log;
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
echo "$label: http://127.0.0.1:$port/"
