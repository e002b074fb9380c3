#!/usr/bin/env bash
# Installs what is missing, builds and starts the API behind nginx on this machine.
#   bash run.sh start   start MariaDB (loading the schema when the database is absent), the
#                       API (fastcgi-mono-server4) and nginx; prints the address
#   bash run.sh stop    stop what start started
#   bash run.sh test    the same on a freshly loaded database, then the tests; stops it all after
set -eu
cd "$(dirname "$0")"
ROOT=$(pwd)
PORT=8080        # the portal stand-in's site url (stubs/portal/portal.sql) points here
FCGI_PORT=9000
RUN=/tmp/elggapi
mkdir -p "$RUN"

install() {
    local missing="" p
    for p in mono-devel mono-fastcgi-server4 nginx mariadb-server; do
        dpkg-query -W -f '${Status}' "$p" 2>/dev/null | grep -q "ok installed" || missing="$missing $p"
    done
    if [ -n "$missing" ]; then
        apt-get update >"$RUN/apt.log" 2>&1
        DEBIAN_FRONTEND=noninteractive apt-get install -y $missing >>"$RUN/apt.log" 2>&1
    fi
}

database() {
    service mariadb start >"$RUN/mariadb.log" 2>&1
    [ "${1:-}" = fresh ] && mysql -e "DROP DATABASE IF EXISTS elggapi"
    if ! mysql -e "USE elggapi" 2>/dev/null; then
        mysql -e "CREATE DATABASE elggapi;
            CREATE USER IF NOT EXISTS 'elggapi'@'127.0.0.1' IDENTIFIED BY 'elggapi';
            GRANT ALL ON elggapi.* TO 'elggapi'@'127.0.0.1';"
        mysql elggapi <stubs/portal/portal.sql
        mysql elggapi <src/App_Data/schema.sql
    fi
}

start() {
    dotnet build src/ELGGAPI.csproj >"$RUN/build.log" 2>&1 || { tail -20 "$RUN/build.log"; exit 1; }
    cat >"$RUN/nginx.conf" <<CONF
user root;
pid $RUN/nginx.pid;
error_log $RUN/nginx-error.log;
events {}
http {
    include /etc/nginx/mime.types;
    access_log $RUN/nginx-access.log;
    server {
        listen 127.0.0.1:$PORT;
        root $ROOT/src;
        # The portal's profile icons (stand-in): one blank image per size, unknown sizes 404,
        # streamed in chunks with no Content-Length (ssi), as the portal's script sends them.
        location = /mod/profile/icondirect.php {
            root $ROOT/stubs/portal;
            ssi on;
            ssi_types image/png;
            try_files /icons/\$arg_size.png =404;
        }
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:$FCGI_PORT;
        }
    }
}
CONF
    fastcgi-mono-server4 /applications=/:"$ROOT/src" /socket=tcp:127.0.0.1:$FCGI_PORT \
        >"$RUN/fastcgi.log" 2>&1 </dev/null &
    echo $! >"$RUN/fastcgi.pid"
    nginx -c "$RUN/nginx.conf"
    for i in $(seq 60); do
        curl -sf -o /dev/null --max-time 120 "http://127.0.0.1:$PORT/" && break
        sleep 1
    done
    echo "ELGGAPI is at http://127.0.0.1:$PORT/ (logs in $RUN)"
}

stop() {
    [ -f "$RUN/nginx.pid" ] && nginx -c "$RUN/nginx.conf" -s stop 2>/dev/null || true
    [ -f "$RUN/fastcgi.pid" ] && kill "$(cat "$RUN/fastcgi.pid")" 2>/dev/null || true
    rm -f "$RUN/fastcgi.pid"
}

case "${1:-start}" in
    start) install; database; stop; start ;;
    stop) stop ;;
    test)
        install; database fresh; stop
        trap 'stop; service mariadb stop >/dev/null 2>&1' EXIT
        start
        ELGGAPI_URL="http://127.0.0.1:$PORT/" dotnet test tests/ELGGAPI.Tests ;;
esac
