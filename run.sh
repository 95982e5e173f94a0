#!/usr/bin/env bash
# bash run.sh start: installs what is missing, builds, and starts the program on http://127.0.0.1:8080/, left running.
# bash run.sh test:  installs what is missing, builds, starts the program on a new test database, runs the tests, stops it.
set -eu
cd "$(dirname "$0")"
R="$PWD/run"
mkdir -p "$R"
for p in mono fastcgi-mono-server4 nginx sqlite3; do
  command -v $p >/dev/null || { apt-get update -qq; DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mono-complete mono-fastcgi-server4 nginx-light sqlite3; break; }
done
dotnet build tests -v q -nologo

arrancar() { # $1: the web root
  cat > "$R/nginx.conf" <<CONF
daemon off;
pid $R/nginx.pid;
error_log $R/nginx.log;
events {}
http {
  access_log off;
  client_body_temp_path $R; fastcgi_temp_path $R; proxy_temp_path $R; uwsgi_temp_path $R; scgi_temp_path $R;
  server {
    listen 127.0.0.1:8080;
    root $1;
    location / {
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
      fastcgi_pass 127.0.0.1:9000;
    }
  }
}
CONF
  [ -f "$1/App_Data/Fiware.db" ] || sqlite3 "$1/App_Data/Fiware.db" < src/App_Data/Fiware.sql
  nohup python3 stubs/orion.py > "$R/orion.log" 2>&1 & echo $! > "$R/orion.pid"
  nohup fastcgi-mono-server4 /applications=/:"$1" /socket=tcp:127.0.0.1:9000 > "$R/mono.log" 2>&1 & echo $! > "$R/mono.pid"
  nohup nginx -p "$R" -c "$R/nginx.conf" > /dev/null 2>&1 &
  for i in $(seq 120); do
    curl -sf -o /dev/null http://127.0.0.1:8080/Login/Index && return 0
    sleep 1
  done
  echo "the program did not start: see $R/mono.log" >&2; return 1
}
parar() {
  for p in $(cat "$R"/*.pid 2>/dev/null); do
    kill $p 2>/dev/null && while kill -0 $p 2>/dev/null; do sleep 0.2; done
  done
  rm -f "$R"/*.pid
}

case "${1:-}" in
  start) parar; arrancar "$PWD/src"; echo "FiwareProyecto: http://127.0.0.1:8080/" ;;
  test)
    parar
    rm -rf "$R/web"; cp -r src "$R/web"; rm -f "$R/web/App_Data/Fiware.db"
    trap parar EXIT
    arrancar "$R/web"
    FIWARE_DB="$R/web/App_Data/Fiware.db" dotnet test tests --no-build -nologo ;;
  *) echo "usage: bash run.sh start|test" >&2; exit 2 ;;
esac
