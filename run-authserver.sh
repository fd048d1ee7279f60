#!/usr/bin/env bash
# Starts the authorization server (NorbeVex.AuthorizationServer/site) with serve-site.sh.
# Port: first argument, else $AUTHSERVER_PORT, else 8081 (the TormeLia web application's AuthServerURI).
# Logs: /tmp/authserver-*.log
# The certificate the server signs its tokens with and checks them against (PublicCertificateName and
# PrivateCertificateName "authserver"): self-signed, made on the first start. The pfx password is the
# one Database/004_AuthServer_Schema.sql stores, encrypted, as the product setting AuthServerCertificateKey.
certs="$(dirname "$0")/NorbeVex.AuthorizationServer/site/Certificates"
if [ ! -f "$certs/authserver.pfx" ]; then
  command -v openssl >/dev/null 2>&1 || { apt-get update -qq; DEBIAN_FRONTEND=noninteractive apt-get install -y -qq openssl >/dev/null; }
  mkdir -p "$certs"
  openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj "/CN=127.0.0.1" -keyout "$certs/authserver.key" -out "$certs/authserver.pem" 2>/dev/null
  openssl x509 -in "$certs/authserver.pem" -outform der -out "$certs/authserver.cer"
  openssl pkcs12 -export -inkey "$certs/authserver.key" -in "$certs/authserver.pem" -out "$certs/authserver.pfx" \
    -passout pass:authserver-signing -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1
  rm -f "$certs/authserver.key" "$certs/authserver.pem"
fi
exec "$(dirname "$0")/serve-site.sh" authserver NorbeVex.AuthorizationServer/NorbeVex.AuthorizationServer.csproj NorbeVex.AuthorizationServer/site "${1:-${AUTHSERVER_PORT:-8081}}" "Authorization server"
