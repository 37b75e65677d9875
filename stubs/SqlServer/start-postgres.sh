#!/usr/bin/env bash
# Stand-in for SQL Server (stubs/SqlServer): starts the PostgreSQL server that the stand-in hands its
# statements to, and creates what the stand-in itself needs: the database "master" (the catalog of a login
# that names none, and of `USE master`).
# The product's databases (timecard, eau_timecard, timecoll) come from stubs/SqlServer/databases/.
# Uses Debian's cluster (pg_ctlcluster VERSION main); run as root. Idempotent.
# Environment: PG_VERSION (default: the installed one), PGPORT (default 5432, the cluster's port).
set -euo pipefail

PG_VERSION="${PG_VERSION:-$(ls /usr/lib/postgresql | sort -n | tail -1)}"
PGPORT="${PGPORT:-5432}"
export PGPORT

if ! pg_lsclusters -h | awk -v v="$PG_VERSION" '$1 == v && $2 == "main"' | grep -q .; then
    pg_createcluster "$PG_VERSION" main -p "$PGPORT"
fi
if ! pg_lsclusters -h | awk -v v="$PG_VERSION" '$1 == v && $2 == "main" && $4 == "online"' | grep -q .; then
    pg_ctlcluster "$PG_VERSION" main start
fi
for _ in $(seq 1 30); do
    pg_isready -q -h 127.0.0.1 -p "$PGPORT" && break
    sleep 1
done
pg_isready -h 127.0.0.1 -p "$PGPORT"

psql_admin() { PGOPTIONS="-c client_min_messages=warning" runuser -u postgres -- psql -v ON_ERROR_STOP=1 -q -X -p "$PGPORT" "$@"; }

if [ -z "$(psql_admin -d postgres -tAc "SELECT 1 FROM pg_database WHERE datname = 'master'")" ]; then
    psql_admin -d postgres -c "CREATE DATABASE master"
fi
psql_admin -d master -c "CREATE SCHEMA IF NOT EXISTS dbo; GRANT USAGE ON SCHEMA dbo TO PUBLIC;"
echo "PostgreSQL $PG_VERSION is running on 127.0.0.1:$PGPORT"
