#!/bin/bash
# Stops the SharePoint stand-in that start.sh started on the given port (default 8070).
run="/tmp/sharepoint-standin-${1:-8070}"
for p in nginx fastcgi; do
    [ -s "$run/$p.pid" ] && kill "$(cat "$run/$p.pid")" 2>/dev/null
    rm -f "$run/$p.pid"
done
rm -f "$run/fcgi.sock"
