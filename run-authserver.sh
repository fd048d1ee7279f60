#!/usr/bin/env bash
# Starts the authorization server (001_NorbeVexAuthorizationServerContr/site) with serve-site.sh.
# Port: first argument, else $AUTHSERVER_PORT, else 8081 (the TormeLia web application's AuthServerURI).
# Logs: /tmp/authserver-*.log
exec "$(dirname "$0")/serve-site.sh" authserver 001_NorbeVexAuthorizationServerContr/NorbeVex.AuthorizationServer.csproj 001_NorbeVexAuthorizationServerContr/site "${1:-${AUTHSERVER_PORT:-8081}}" "Authorization server"
