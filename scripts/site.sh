#!/usr/bin/env bash
# Starts and stops what the site needs, on 127.0.0.1 only: the SQL Server stand-in (stubs/SqlServer),
# fastcgi-mono-server4 serving the site root, and nginx in front of it. Sourced by start.sh and test.sh.
# Settings (environment): SITE_PORT (8080), FASTCGI_PORT (9000), SQLSERVER_PORT (14330), RUN_DIR (.run).
set -u
TOP=$(cd "$(dirname "${BASH_SOURCE[0]}")/.." && pwd)
SITE_PORT=${SITE_PORT:-8080}
FASTCGI_PORT=${FASTCGI_PORT:-9000}
SQLSERVER_PORT=${SQLSERVER_PORT:-14330}
RUN_DIR=${RUN_DIR:-$TOP/.run}

build_all() {
  dotnet build -nologo -v q "$TOP/stubs/SqlServer/SqlServer.csproj" -c Release >"$RUN_DIR/build.log" 2>&1 &&
  dotnet build -nologo -v q "$TOP/GARNOLIA/GARNOLIA.csproj" >>"$RUN_DIR/build.log" 2>&1 ||
  { cat "$RUN_DIR/build.log"; return 1; }
}

# Copies the built site root to $1, keeping the settings the running site wrote there at install
# (App_Data/SiteConfig.xml holds the connection string); its other data (install.lock, Logs, Files,
# Patterns) is not in the source, so it stays too.
sync_site() {
  local dest=$1 settings=App_Data/SiteConfig.xml
  [ -f "$dest/$settings" ] && cp "$dest/$settings" "$dest/$settings.keep"
  mkdir -p "$dest"
  cp -r "$TOP/GARNOLIA/." "$dest/"
  rm -rf "$dest/obj"
  [ -f "$dest/$settings.keep" ] && mv "$dest/$settings.keep" "$dest/$settings"
  return 0
}

wait_port() { # $1 port
  for _ in $(seq 1 100); do
    (exec 3<>"/dev/tcp/127.0.0.1/$1") 2>/dev/null && return 0
    sleep 0.2
  done
  echo "port $1 did not open" >&2; return 1
}

# $1 = name for its pid and log, $2 = port, $3 = SQLite file
start_sqlserver() {
  dotnet "$TOP/stubs/SqlServer/bin/Release/net10.0/SqlServer.dll" "$2" "$3" >"$RUN_DIR/$1.log" 2>&1 &
  echo $! >"$RUN_DIR/$1.pid"
  wait_port "$2"
}

# $1 = site root to serve, $2 = SQLite file of the stand-in
start_all() {
  local root=$1 db=$2
  mkdir -p "$RUN_DIR/nginx" /tmp/garnolia-mail
  start_sqlserver sqlserver "$SQLSERVER_PORT" "$db" || return 1
  (cd "$root" && exec fastcgi-mono-server4 "/applications=/:$root/" "/socket=tcp:127.0.0.1:$FASTCGI_PORT") >"$RUN_DIR/fastcgi.log" 2>&1 &
  echo $! >"$RUN_DIR/fastcgi.pid"
  wait_port "$FASTCGI_PORT" || return 1
  cat >"$RUN_DIR/nginx/nginx.conf" <<CONF
pid $RUN_DIR/nginx/nginx.pid;
error_log $RUN_DIR/nginx/error.log;
events {}
http {
  access_log off;
  client_body_temp_path $RUN_DIR/nginx/body;
  fastcgi_temp_path $RUN_DIR/nginx/fastcgi;
  proxy_temp_path $RUN_DIR/nginx/proxy;
  client_max_body_size 50m;
  server {
    listen 127.0.0.1:$SITE_PORT;
    root $root;
    location / {
      fastcgi_pass 127.0.0.1:$FASTCGI_PORT;
      include /etc/nginx/fastcgi_params;
      fastcgi_param PATH_INFO "";
      fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
    }
  }
}
CONF
  nginx -c "$RUN_DIR/nginx/nginx.conf" || return 1
  wait_port "$SITE_PORT"
}

stop_all() {
  [ -f "$RUN_DIR/nginx/nginx.pid" ] && nginx -c "$RUN_DIR/nginx/nginx.conf" -s stop 2>/dev/null
  for name in fastcgi sqlserver sqlserver-tests; do
    [ -f "$RUN_DIR/$name.pid" ] && kill "$(cat "$RUN_DIR/$name.pid")" 2>/dev/null
    rm -f "$RUN_DIR/$name.pid"
  done
  return 0
}
