#!/bin/bash
# Serves this site on http://127.0.0.1:<port>/ (default 8080): fastcgi-mono-server4 runs the
# pages, nginx takes the requests. Runs in the foreground; Ctrl+C or SIGTERM stops both.
set -e
PORT=${1:-8080}
SITE=$(cd "$(dirname "$0")" && pwd)
[ -f "$SITE/bin/FileSharingWebSite.dll" ] || { echo "build first: dotnet build $SITE" >&2; exit 1; }

# The host configuration the site reads; the example is put in place when there is none.
DATA="${XDG_DATA_HOME:-$HOME/.local/share}/Pritebex/DirectConnect/data"
if [ ! -f "$DATA/HostConfiguration.config" ]; then
  mkdir -p "$DATA"
  cp "$SITE/HostConfiguration.config" "$DATA/"
  for k in sharedfolderPath uploadFolderPath; do
    mkdir -p "$(sed -n "s/.*key=\"$k\" value=\"\([^\"]*\)\".*/\1/p" "$DATA/HostConfiguration.config")"
  done
fi

RUN=$(mktemp -d)
cat > "$RUN/nginx.conf" <<CONF
user $(id -un);
worker_processes 1;
pid $RUN/nginx.pid;
error_log stderr;
daemon off;
events {}
http {
  access_log off;
  client_body_temp_path $RUN/body;
  fastcgi_temp_path $RUN/fastcgi;
  proxy_temp_path $RUN/proxy;
  scgi_temp_path $RUN/scgi;
  uwsgi_temp_path $RUN/uwsgi;
  client_max_body_size 0;
  server {
    listen 127.0.0.1:$PORT;
    root $SITE;
    location = / { rewrite ^ /SharedFiles.aspx last; }
    location ~ ^/(bin|obj)/ { return 404; }
    location / {
      fastcgi_pass unix:$RUN/fcgi.sock;
      include /etc/nginx/fastcgi_params;
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_param PATH_INFO "";
    }
  }
}
CONF

# The code joins paths with backslashes.
export MONO_IOMAP=all
fastcgi-mono-server4 /applications=/:"$SITE" /socket=unix:"$RUN/fcgi.sock" &
FCGI=$!
nginx -e stderr -p "$RUN" -c "$RUN/nginx.conf" &
NGINX=$!
trap 'kill $FCGI $NGINX 2>/dev/null; wait; rm -rf "$RUN"' EXIT
trap 'exit 0' INT TERM
wait -n
