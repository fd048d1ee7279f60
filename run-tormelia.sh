#!/usr/bin/env bash
# Starts the TormeLia web application (067_TormeLia/site) with serve-site.sh.
# Port: first argument, else $TORMELIA_PORT, else 8080. Logs: /tmp/tormelia-*.log
exec "$(dirname "$0")/serve-site.sh" tormelia 067_TormeLia/TormeLia.csproj 067_TormeLia/site "${1:-${TORMELIA_PORT:-8080}}" TormeLia
