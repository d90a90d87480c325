#!/usr/bin/env bash
# Starts the machine's PostgreSQL cluster (installing Debian's postgresql if it is missing), creates the
# library's role and database, and loads db/schema.sql afresh. It can run again and again.
set -euo pipefail
cd "$(dirname "$0")"
if ! command -v pg_ctlcluster >/dev/null; then
    apt-get update -q && DEBIAN_FRONTEND=noninteractive apt-get install -y -q postgresql
fi
version=$(ls /usr/lib/postgresql | sort -n | tail -n 1)
pg_lsclusters -h | grep -q "^$version  *main " || pg_createcluster "$version" main
pg_ctlcluster "$version" main status >/dev/null || pg_ctlcluster "$version" main start
superuser() { PGOPTIONS='-c client_min_messages=warning' runuser -u postgres -- psql -q -v ON_ERROR_STOP=1 "$@"; }
superuser -tc "select 1 from pg_roles where rolname = 'tat'" | grep -q 1 ||
    superuser -c "create role tat login password 'tat'"
superuser -c "drop database if exists tat with (force)" -c "create database tat owner tat"
PGPASSWORD=tat psql -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -U tat -d tat -f schema.sql
