#!/usr/bin/env bash
# Starts the services application (NorbeVex.Services/site: the .svc endpoints behind BasicAuthHttpModule)
# with serve-site.sh. Port: first argument, else $SERVICES_PORT, else 8082. Logs: /tmp/services-*.log
exec "$(dirname "$0")/serve-site.sh" services NorbeVex.Services/site/NorbeVex.Services.Site.csproj NorbeVex.Services/site "${1:-${SERVICES_PORT:-8082}}" "Services application"
