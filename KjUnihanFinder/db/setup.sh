#!/usr/bin/env bash
# Sets up KjUnihanFinder's database on this machine: PostgreSQL (Debian's postgresql) with a role
# for the OS user, the database CJK loaded with schema.sql and sample.sql, and the ODBC data source
# CJK (odbc-postgresql), which the default connection string dsn=CJK;UID=;PWD=; names.
set -euo pipefail
cd "$(dirname "$0")"
pg_ctlcluster 15 main start 2>/dev/null || service postgresql start
user=$(id -un)
su postgres -c "psql -qc \"drop database if exists cjk\"" 
su postgres -c "psql -qc \"do \\\$\\\$ begin if not exists (select from pg_roles where rolname = '$user') then create role \\\"$user\\\" login superuser; end if; end \\\$\\\$\""
su postgres -c "createdb -O '$user' -E UTF8 -T template0 cjk"
psql -q -d cjk -f schema.sql
psql -q -d cjk -f sample.sql
cat > /etc/odbc.ini <<INI
[CJK]
Driver = PostgreSQL Unicode
Servername = /var/run/postgresql
Database = cjk
INI
