#!/usr/bin/env bash
# Starts the local XMPP server (prosody) on 127.0.0.1:5222 in the background,
# making its self-signed certificate and the accounts alice and bob (password: secret) when missing.
set -e
cd "$(dirname "$0")"
mkdir -p data
[ -f data/localhost.crt ] || openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj /CN=localhost \
  -keyout data/localhost.key -out data/localhost.crt 2>/dev/null
chmod 644 data/localhost.key
CFG="$PWD/prosody.cfg.lua"
prosodyctl --config "$CFG" register alice localhost secret
prosodyctl --config "$CFG" register bob localhost secret
if ! (exec 3<>/dev/tcp/127.0.0.1/5222) 2>/dev/null; then
  prosody --config "$CFG" -F > data/stdout.log 2>&1 &
  for i in $(seq 50); do (exec 3<>/dev/tcp/127.0.0.1/5222) 2>/dev/null && break; sleep 0.2; done
fi
echo "prosody listening on 127.0.0.1:5222"
