#!/usr/bin/env bash
# Installs (if missing) and starts MariaDB from Debian's packages without systemd, then creates
# the program's database and user. Idempotent: safe to run again from .ci/run or before starting a program.
# Connection string it sets up:
#   Server=127.0.0.1;Port=3306;Database=rms;User ID=rms;Password=rms_pass;
set -euo pipefail

DB_NAME="${RMS_DB_NAME:-rms}"
DB_USER="${RMS_DB_USER:-rms}"
DB_PASS="${RMS_DB_PASS:-rms_pass}"
SUDO=""
if [ "$(id -u)" -ne 0 ]; then SUDO="sudo"; fi

if ! command -v mariadbd >/dev/null 2>&1 && ! command -v mysqld >/dev/null 2>&1 \
   && [ ! -x /usr/sbin/mariadbd ] && [ ! -x /usr/sbin/mysqld ]; then
    $SUDO apt-get update
    DEBIAN_FRONTEND=noninteractive $SUDO apt-get install -y mariadb-server mariadb-client
fi

ping_db() { $SUDO mariadb-admin --protocol=socket -uroot ping >/dev/null 2>&1 || $SUDO mysqladmin -uroot ping >/dev/null 2>&1; }

if ! ping_db; then
    $SUDO mkdir -p /run/mysqld
    $SUDO chown mysql:mysql /run/mysqld 2>/dev/null || true
    if [ ! -d /var/lib/mysql/mysql ]; then
        $SUDO mariadb-install-db --user=mysql --datadir=/var/lib/mysql >/dev/null
    fi
    # service script first (works without systemd), mysqld_safe as the fallback
    $SUDO service mariadb start >/dev/null 2>&1 || $SUDO service mysql start >/dev/null 2>&1 || true
    if ! ping_db; then
        ( $SUDO nohup mysqld_safe --user=mysql --bind-address=127.0.0.1 >/tmp/mysqld_safe.log 2>&1 & )
    fi
    for _ in $(seq 1 60); do
        ping_db && break
        sleep 1
    done
    ping_db || { echo "MariaDB did not start" >&2; exit 1; }
fi

$SUDO mariadb -uroot <<SQL
CREATE DATABASE IF NOT EXISTS \`${DB_NAME}\` CHARACTER SET utf8mb4 COLLATE utf8mb4_general_ci;
CREATE USER IF NOT EXISTS '${DB_USER}'@'localhost' IDENTIFIED BY '${DB_PASS}';
CREATE USER IF NOT EXISTS '${DB_USER}'@'127.0.0.1' IDENTIFIED BY '${DB_PASS}';
CREATE USER IF NOT EXISTS '${DB_USER}'@'%' IDENTIFIED BY '${DB_PASS}';
ALTER USER '${DB_USER}'@'localhost' IDENTIFIED BY '${DB_PASS}';
ALTER USER '${DB_USER}'@'127.0.0.1' IDENTIFIED BY '${DB_PASS}';
ALTER USER '${DB_USER}'@'%' IDENTIFIED BY '${DB_PASS}';
GRANT ALL PRIVILEGES ON \`${DB_NAME}\`.* TO '${DB_USER}'@'localhost';
GRANT ALL PRIVILEGES ON \`${DB_NAME}\`.* TO '${DB_USER}'@'127.0.0.1';
GRANT ALL PRIVILEGES ON \`${DB_NAME}\`.* TO '${DB_USER}'@'%';
FLUSH PRIVILEGES;
SQL

echo "MariaDB ready: Server=127.0.0.1;Port=3306;Database=${DB_NAME};User ID=${DB_USER};Password=${DB_PASS};"
