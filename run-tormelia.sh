#!/usr/bin/env bash
# Starts the TormeLia web application (TormeLia/site) with serve-site.sh.
# Port: first argument, else $TORMELIA_PORT, else 8080. Logs: /tmp/tormelia-*.log
exec "$(dirname "$0")/serve-site.sh" tormelia TormeLia/TormeLia.csproj TormeLia/site "${1:-${TORMELIA_PORT:-8080}}" TormeLia
