#!/bin/bash
# Starts the stand-in of SharePoint's web services: mono-fastcgi-server4 serving this folder as an
# ASMX application, behind nginx-light on 127.0.0.1:<port> (default 8070).
# Usage: start.sh [port] [store.xml]   (the store defaults to a fresh copy of App_Data/store.xml)
set -e
app="$(cd "$(dirname "$0")" && pwd)"
port="${1:-8070}"
run="/tmp/sharepoint-standin-$port"
"$app/stop.sh" "$port" 2>/dev/null || true
mkdir -p "$run/tmp"
store="$(realpath -m "${2:-$run/store.xml}")"
[ -n "$2" ] || cp "$app/App_Data/store.xml" "$store"
[ -e "$app/bin/SharePointStandIn.dll" ] || dotnet build "$app/SharePoint.csproj" -v q -nologo
cat > "$run/nginx.conf" <<CONF
daemon on;
user root;
worker_processes 1;
pid $run/nginx.pid;
error_log $run/nginx.log;
events { worker_connections 64; }
http {
    access_log off;
    keepalive_timeout 0;
    client_body_temp_path $run/tmp/body;
    fastcgi_temp_path $run/tmp/fastcgi;
    proxy_temp_path $run/tmp/proxy;
    uwsgi_temp_path $run/tmp/uwsgi;
    scgi_temp_path $run/tmp/scgi;
    server {
        listen 127.0.0.1:$port;
        # Any <web>/_vti_bin/<Service>.asmx is the application's _vti_bin/<Service>.asmx file.
        location ~ ^(.*)/_vti_bin/([^/]*)\$ {
            fastcgi_pass unix:$run/fcgi.sock;
            fastcgi_param SCRIPT_FILENAME $app/_vti_bin/\$2;
            fastcgi_param DOCUMENT_ROOT $app;
            fastcgi_param QUERY_STRING \$query_string;
            fastcgi_param REQUEST_METHOD \$request_method;
            fastcgi_param CONTENT_TYPE \$content_type;
            fastcgi_param CONTENT_LENGTH \$content_length;
            fastcgi_param SCRIPT_NAME \$fastcgi_script_name;
            fastcgi_param REQUEST_URI \$request_uri;
            fastcgi_param DOCUMENT_URI \$document_uri;
            fastcgi_param SERVER_PROTOCOL \$server_protocol;
            fastcgi_param REMOTE_ADDR \$remote_addr;
            fastcgi_param REMOTE_PORT \$remote_port;
            fastcgi_param SERVER_ADDR \$server_addr;
            fastcgi_param SERVER_PORT \$server_port;
            fastcgi_param SERVER_NAME \$server_name;
            fastcgi_param HTTP_HOST \$http_host;
            fastcgi_param PATH_INFO "";
        }
    }
}
CONF
cd "$run"
SHAREPOINT_STORE="$store" setsid fastcgi-mono-server4 --applications=/:"$app" --socket=unix:"$run/fcgi.sock" \
    --logfile="$run/fastcgi.log" --loglevels=Standard </dev/null >"$run/fastcgi.out" 2>&1 &
echo $! > "$run/fastcgi.pid"
for i in $(seq 50); do [ -S "$run/fcgi.sock" ] && break; sleep 0.2; done
nginx -c "$run/nginx.conf" -p "$run"
echo "SharePoint stand-in on http://127.0.0.1:$port (store $store)"
