#!/usr/bin/env bash
# Builds the document search page, makes its SQLite DocSystem database from DocSystem.sql,
# and serves it with fastcgi-mono-server4 behind nginx on 127.0.0.1 until stopped.
# Settings: PORT (the page's port, 8080), FCGI_PORT (between nginx and Mono, 9000).
set -euo pipefail
PORT=${PORT:-8080}
FCGI_PORT=${FCGI_PORT:-9000}
site=$(cd "$(dirname "$0")/src/Subsystems/GoogleSearch" && pwd)
run=$(mktemp -d)

dotnet build "$site/GoogleSearch.csproj" -nologo -v quiet >&2
mkdir -p "$site/App_Data"
rm -f "$site/App_Data/DocSystem.db"
sqlite3 "$site/App_Data/DocSystem.db" < "$site/DocSystem.sql"

cat > "$run/nginx.conf" <<CONF
daemon off;
pid $run/nginx.pid;
events {}
http {
  access_log off;
  client_body_temp_path $run/body;
  fastcgi_temp_path $run/fastcgi;
  server {
    listen 127.0.0.1:$PORT;
    root $site;
    location / {
      fastcgi_pass 127.0.0.1:$FCGI_PORT;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    }
  }
}
CONF

trap 'kill $mono $web 2>/dev/null; rm -rf "$run"' EXIT
trap 'exit 0' INT TERM
fastcgi-mono-server4 /applications=/drariTro.GoogleSearch:"$site" /socket=tcp:127.0.0.1:$FCGI_PORT >"$run/mono.log" 2>&1 &
mono=$!
nginx -e "$run/error.log" -c "$run/nginx.conf" &
web=$!
echo "Open http://127.0.0.1:$PORT/drariTro.GoogleSearch/Default.aspx?UserId=zhangsan"
wait
