-- Local XMPP server for trying and testing the programs (Debian's prosody 0.12).
-- Started by server/start.sh; data, log and certificate stay in server/data (ignored by git).
run_as_root = true
daemonize = false
interfaces = { "127.0.0.1" }
c2s_ports = { 5222 }
data_path = "data"
log = { info = "data/prosody.log" }
modules_enabled = { "roster", "saslauth", "tls", "disco", "vcard", "register", "version", "time", "lastactivity", "ping" }
modules_disabled = { "s2s" }
authentication = "internal_plain"
allow_registration = true
min_seconds_between_registrations = 0
c2s_require_encryption = false
allow_unencrypted_plain_auth = true
certificates = "data"
ssl = { key = "data/localhost.key", certificate = "data/localhost.crt" }
VirtualHost "localhost"
Component "conference.localhost" "muc"
