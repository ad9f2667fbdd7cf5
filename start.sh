#!/bin/bash
# Starts the service on 127.0.0.1:PORT: fastcgi-mono-server4 behind nginx, until stopped.
# Usage: start.sh [PORT, default 8080] [web root, default src/ beside this script]
# Makes the database from the shipped schema when it is missing.
set -e
HERE=$(cd "$(dirname "$0")" && pwd)
PORT=${1:-8080}
WEBROOT=$(cd "${2:-$HERE/src}" && pwd)
DB=$WEBROOT/App_Data/keys.sqlite
if [ ! -f "$DB" ]; then
  mkdir -p "$WEBROOT/App_Data"
  sqlite3 "$DB" < "$WEBROOT/IDLifeWebApp.Model/schema.sql"
fi
RUN=$(mktemp -d)
sed -e "s|@PORT@|$PORT|g; s|@RUN@|$RUN|g; s|@WEBROOT@|$WEBROOT|g; s|@USER@|$(id -un)|g" "$HERE/nginx.conf" > "$RUN/nginx.conf"
trap 'kill $(jobs -p) 2>/dev/null; rm -rf "$RUN"' EXIT
trap exit INT TERM
fastcgi-mono-server4 --applications=/:"$WEBROOT" --socket=unix:"$RUN/fcgi.sock" &
nginx -p "$RUN" -c "$RUN/nginx.conf" &
wait -n
