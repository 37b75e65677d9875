#!/usr/bin/env bash
# Stand-in for SQL Server (stubs/SqlServer): starts the PostgreSQL server that the stand-in hands its
# statements to, and creates what the stand-in itself and its tests need:
#   - the database "master" (the catalog of a login that names none, and of `USE master`);
#   - the login role "standin_test" (which may create databases: the tests restore backups) and its database
#     "standin_test" (schema dbo), and the role "standin_test_role" that it is a member of, used by
#     tests/SqlServer.Tests only.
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

psql_admin -d postgres <<'SQL'
DO $$
BEGIN
    IF NOT EXISTS (SELECT 1 FROM pg_roles WHERE rolname = 'standin_test') THEN
        CREATE ROLE standin_test LOGIN PASSWORD 'Standin#Test1';
    END IF;
    ALTER ROLE standin_test CREATEDB;
    IF NOT EXISTS (SELECT 1 FROM pg_roles WHERE rolname = 'standin_test_role') THEN
        CREATE ROLE standin_test_role NOLOGIN;
    END IF;
    GRANT standin_test_role TO standin_test;
END $$;
SQL
for db in master standin_test; do
    if [ -z "$(psql_admin -d postgres -tAc "SELECT 1 FROM pg_database WHERE datname = '$db'")" ]; then
        psql_admin -d postgres -c "CREATE DATABASE $db"
    fi
done
psql_admin -d master -c "CREATE SCHEMA IF NOT EXISTS dbo; GRANT USAGE ON SCHEMA dbo TO PUBLIC;"
psql_admin -d standin_test -c "CREATE SCHEMA IF NOT EXISTS dbo AUTHORIZATION standin_test; ALTER DATABASE standin_test OWNER TO standin_test;"
echo "PostgreSQL $PG_VERSION is running on 127.0.0.1:$PGPORT"
