#!/bin/bash
# Serves the web services: mono-fastcgi-server4 on a unix socket behind nginx-light on 127.0.0.1.
#   bash 006_MPSWS/start.sh [port] [site folder]   start (default 8060, 006_MPSWS/web; builds MPSWS if needed)
#   bash 006_MPSWS/start.sh stop [port]            stop
# Sockets, pids and logs go to /tmp/mpsws-<port>.
set -e
here="$(cd "$(dirname "$0")" && pwd)"
if [ "$1" = stop ]; then
  run=/tmp/mpsws-${2:-8060}
  for p in nginx fastcgi; do kill "$(cat $run/$p.pid 2>/dev/null)" 2>/dev/null || true; done; rm -f $run/fastcgi.pid
  exit 0
fi
port=${1:-8060}; site="$(cd "${2:-$here/web}" && pwd)"; run=/tmp/mpsws-$port
[ -f "$site/bin/MPSWS.dll" ] || dotnet build "$here/MPSWS.csproj" -v q -nologo
mkdir -p $run
rm -f $run/fastcgi.sock
nohup fastcgi-mono-server4 /applications=/:"$site" /socket=unix:$run/fastcgi.sock > $run/fastcgi.log 2>&1 &
echo $! > $run/fastcgi.pid
cat > $run/nginx.conf <<CONF
user $(id -un);
pid $run/nginx.pid;
error_log $run/nginx-error.log;
events { worker_connections 64; }
http {
  access_log off;
  client_body_temp_path $run/body; fastcgi_temp_path $run/fcgi; proxy_temp_path $run/proxy;
  uwsgi_temp_path $run/uwsgi; scgi_temp_path $run/scgi;
  server {
    listen 127.0.0.1:$port;
    root "$site";
    location / {
      fastcgi_split_path_info ^(.+?\.asmx)(/.*)\$;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO \$fastcgi_path_info;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_pass unix:$run/fastcgi.sock;
    }
  }
}
CONF
for i in $(seq 50); do [ -S $run/fastcgi.sock ] && break; sleep 0.2; done
nginx -c $run/nginx.conf -e $run/nginx-error.log
echo "MPSWS served on http://127.0.0.1:$port/"
