#!/usr/bin/env bash
# Installs (Debian's packages) and starts what the program needs on this machine: MariaDB with
# db/schema.sql loaded into the database "allelor" where it is missing (afresh, dropping what was
# there, with --fresh), and an SMTP server (aiosmtpd) on
# 127.0.0.1:2525 that stores every mail in the Maildir .mail/ of this checkout.
set -euo pipefail
top=$(cd "$(dirname "$0")/.." && pwd)
cd "$top"

if ! command -v mariadb >/dev/null || ! /usr/bin/python3 -c 'import aiosmtpd' 2>/dev/null; then
  export DEBIAN_FRONTEND=noninteractive
  apt-get update -qq
  apt-get install -y -qq mariadb-server python3-aiosmtpd >/dev/null
fi

if ! mariadb-admin ping >/dev/null 2>&1; then
  service mariadb start >/dev/null
  for _ in $(seq 30); do mariadb-admin ping >/dev/null 2>&1 && break; sleep 1; done
fi

if [ "${1:-}" = "--fresh" ]; then
  mariadb -e 'DROP DATABASE IF EXISTS allelor'
fi
if ! mariadb -e 'USE allelor' 2>/dev/null; then
  mariadb -e 'CREATE DATABASE allelor CHARACTER SET utf8mb4 COLLATE utf8mb4_general_ci'
  mariadb allelor < db/schema.sql
fi
mariadb <<'SQL'
CREATE USER IF NOT EXISTS 'allelor'@'localhost' IDENTIFIED BY 'allelor';
CREATE USER IF NOT EXISTS 'allelor'@'127.0.0.1' IDENTIFIED BY 'allelor';
GRANT ALL PRIVILEGES ON allelor.* TO 'allelor'@'localhost';
GRANT ALL PRIVILEGES ON allelor.* TO 'allelor'@'127.0.0.1';
SQL

mkdir -p .mail/tmp .mail/new .mail/cur
# Debian's python3-aiosmtpd is the real SMTP server here; its Mailbox handler writes a Maildir.
# /usr/bin/python3 is Debian's own interpreter, the one that package installs into. One started
# earlier, perhaps for another checkout, gives way to this one.
pkill -f 'aiosmtpd -n -l 127.0.0.1:2525' || true
sleep 1
nohup /usr/bin/python3 -m aiosmtpd -n -l 127.0.0.1:2525 -c aiosmtpd.handlers.Mailbox "$top/.mail" >/dev/null 2>&1 &
for _ in $(seq 30); do (exec 3<>/dev/tcp/127.0.0.1/2525) 2>/dev/null && break; sleep 1; done
