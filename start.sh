#!/usr/bin/env bash
# Builds the solution, then serves the site at http://127.0.0.1:8080 (nginx in front of
# fastcgi-mono-server4) with the SMTP stand-in on 127.0.0.1:25. Ctrl-C ends all three.
set -eu
cd "$(dirname "$0")"
ROOT=$(pwd)
SITE="$ROOT/peltaRia"
RUN="$ROOT/run"
dotnet build peltaRia.sln -nologo -v q
mkdir -p "$RUN/tmp" "$SITE/files" "$SITE/Reports/temp"
cat > "$RUN/nginx.conf" <<CONF
daemon off;
worker_processes 1;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events { worker_connections 64; }
http {
  include /etc/nginx/mime.types;
  access_log $RUN/nginx-access.log;
  client_body_temp_path $RUN/tmp/body;
  fastcgi_temp_path $RUN/tmp/fastcgi;
  proxy_temp_path $RUN/tmp/proxy;
  uwsgi_temp_path $RUN/tmp/uwsgi;
  scgi_temp_path $RUN/tmp/scgi;
  client_max_body_size 20m;
  server {
    listen 127.0.0.1:8080;
    root $SITE;
    location / {
      fastcgi_pass 127.0.0.1:9000;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_read_timeout 300;
    }
  }
}
CONF
pids=()
stop() { kill "${pids[@]}" 2>/dev/null || true; }
trap stop EXIT INT TERM
/usr/bin/python3 -u -m aiosmtpd -n -l 127.0.0.1:25 > "$RUN/smtp.log" 2>&1 & pids+=($!)
MONO_IOMAP=all fastcgi-mono-server4 /applications=/:"$SITE" /socket=tcp:127.0.0.1:9000 > "$RUN/site.log" 2>&1 & pids+=($!)
nginx -c "$RUN/nginx.conf" -p "$RUN" & pids+=($!)
echo "peltaRia: http://127.0.0.1:8080/  (back office: http://127.0.0.1:8080/Backstage/Login); logs in $RUN"
wait
