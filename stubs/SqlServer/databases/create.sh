#!/usr/bin/env bash
# Stand-in for SQL Server (stubs/SqlServer): creates, in PostgreSQL, what stands for the product's SQL
# Server logins and databases: the roles sa, brabeniaagent (login BrabeniaAgent) and eau_user (the database
# user EAU_User that the eAU context impersonates), and the databases timecard (TIMECARD), eau_timecard
# (eAU_TIMECARD) and timecoll (the timeCard 6 database), each with the schema dbo holding the tables, views,
# procedures and functions of *.tables.sql and *.sql here, and a new timecard with the default records of
# timecard.defaults.sql. Idempotent: tables and data stay, the views and functions are made anew. Run it with
# PostgreSQL up (stubs/SqlServer/start-postgres.sh starts it).
#
# Environment:
#   PGHOST, PGPORT, PGUSER, PGPASSWORD  reach PostgreSQL as an administrator; without PGUSER the local
#                                       cluster's postgres user is used (runuser, as root), port PGPORT or 5432
#   TIMECARD_SA_PASSWORD                password of the login sa (the product's SecretSettings.AppId)
#   TIMECARD_AGENT_PASSWORD             password of the login BrabeniaAgent (the product's SecretSettings.DATABASEPASSWD)
#   TIMECARD_TCADMIN_PASSWORD           password of the user TcAdmin
#   TIMECARD_DEMO=1                     also fill the small demo seed (seed.sql)
# A login or user whose password is not given keeps the one it has (a new one gets none and cannot log in yet).
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
export PGPORT="${PGPORT:-5432}"
export PGOPTIONS="${PGOPTIONS:-} -c client_min_messages=warning"

psql_admin() {
    if [ -n "${PGUSER:-}" ]; then
        psql -v ON_ERROR_STOP=1 -q -X -h "${PGHOST:-127.0.0.1}" "$@"
    else
        runuser -u postgres -- psql -v ON_ERROR_STOP=1 -q -X "$@"
    fi
}

# ---- roles (the passwords go in as psql variables, never into the script's text)
psql_admin -d postgres -v sa_pw="${TIMECARD_SA_PASSWORD:-}" -v agent_pw="${TIMECARD_AGENT_PASSWORD:-}" <<'SQL'
SELECT NOT EXISTS (SELECT 1 FROM pg_roles WHERE rolname = 'sa') AS create_sa,
       NOT EXISTS (SELECT 1 FROM pg_roles WHERE rolname = 'brabeniaagent') AS create_agent,
       NOT EXISTS (SELECT 1 FROM pg_roles WHERE rolname = 'eau_user') AS create_eau \gset
\if :create_sa
CREATE ROLE sa LOGIN CREATEDB CREATEROLE;
\endif
\if :create_agent
CREATE ROLE brabeniaagent LOGIN;
\endif
\if :create_eau
CREATE ROLE eau_user NOLOGIN;
\endif
SELECT :'sa_pw' <> '' AS set_sa, :'agent_pw' <> '' AS set_agent \gset
\if :set_sa
ALTER ROLE sa PASSWORD :'sa_pw';
\endif
\if :set_agent
ALTER ROLE brabeniaagent PASSWORD :'agent_pw';
\endif
GRANT eau_user TO sa, brabeniaagent;
-- sa is SQL Server's sysadmin: it ends other sessions (ALTER DATABASE ... WITH ROLLBACK IMMEDIATE before a
-- RESTORE) and reads the data directory (SERVERPROPERTY('InstanceDefaultDataPath'), sys.master_files)
GRANT pg_signal_backend, pg_read_all_settings TO sa;
SQL

# ---- databases
for db in timecard eau_timecard timecoll; do
    if [ -z "$(psql_admin -d postgres -tAc "SELECT 1 FROM pg_database WHERE datname = '$db'")" ]; then
        psql_admin -d postgres -c "CREATE DATABASE $db OWNER sa"
    fi
    psql_admin -d postgres -c "ALTER DATABASE $db SET search_path = dbo, public"
    psql_admin -d "$db" <<'SQL'
CREATE SCHEMA IF NOT EXISTS dbo AUTHORIZATION sa;
GRANT USAGE ON SCHEMA dbo TO brabeniaagent, eau_user;
-- SQL Server's tinyint and datetime, which the stand-in reports as such when a column is declared with them
DO $$ BEGIN
    IF NOT EXISTS (SELECT 1 FROM pg_type t JOIN pg_namespace n ON n.oid = t.typnamespace WHERE n.nspname = 'dbo' AND t.typname = 'tinyint') THEN
        CREATE DOMAIN dbo.tinyint AS smallint CHECK (VALUE BETWEEN 0 AND 255);
    END IF;
    IF NOT EXISTS (SELECT 1 FROM pg_type t JOIN pg_namespace n ON n.oid = t.typnamespace WHERE n.nspname = 'dbo' AND t.typname = 'datetime') THEN
        CREATE DOMAIN dbo.datetime AS timestamp(3);
    END IF;
    ALTER DOMAIN dbo.tinyint OWNER TO sa;
    ALTER DOMAIN dbo.datetime OWNER TO sa;
END $$;
-- the views and functions are made anew from the scripts
DO $$ DECLARE r record; BEGIN
    FOR r IN SELECT c.relname FROM pg_class c JOIN pg_namespace n ON n.oid = c.relnamespace WHERE n.nspname = 'dbo' AND c.relkind = 'v' LOOP
        EXECUTE format('DROP VIEW IF EXISTS dbo.%I CASCADE', r.relname);
    END LOOP;
    FOR r IN SELECT p.oid::regprocedure AS f FROM pg_proc p JOIN pg_namespace n ON n.oid = p.pronamespace WHERE n.nspname = 'dbo' LOOP
        EXECUTE format('DROP FUNCTION IF EXISTS %s CASCADE', r.f);
    END LOOP;
END $$;
SQL
done

run_as_sa() { local db="$1"; shift; psql_admin -d "$db" -c "SET ROLE sa" "$@"; }
run_as_sa timecard -f "$here/timecard.tables.sql" -f "$here/timecard.sql"
run_as_sa eau_timecard -f "$here/eau_timecard.tables.sql" -f "$here/eau_timecard.sql"
run_as_sa timecoll -f "$here/timecoll.tables.sql"
if [ -z "$(psql_admin -d timecard -tAc "SELECT 1 FROM dbo.tblSETTINGS WHERE Key = 'timecard.database.version'")" ]; then
    run_as_sa timecard -1 -f "$here/timecard.defaults.sql"
fi
if [ -n "${TIMECARD_TCADMIN_PASSWORD:-}" ]; then
    psql_admin -d timecard -v pw="$TIMECARD_TCADMIN_PASSWORD" <<'SQL'
SET ROLE sa;
UPDATE dbo.tblUSER SET Password = dbo.fctPasswordHash(:'pw') WHERE UserName = 'TcAdmin';
SQL
fi

for db in timecard eau_timecard timecoll; do
    psql_admin -d "$db" <<'SQL'
SET ROLE sa;
GRANT SELECT, INSERT, UPDATE, DELETE ON ALL TABLES IN SCHEMA dbo TO brabeniaagent;
GRANT USAGE, SELECT ON ALL SEQUENCES IN SCHEMA dbo TO brabeniaagent;
ALTER DEFAULT PRIVILEGES IN SCHEMA dbo GRANT SELECT, INSERT, UPDATE, DELETE ON TABLES TO brabeniaagent;
ALTER DEFAULT PRIVILEGES IN SCHEMA dbo GRANT USAGE, SELECT ON SEQUENCES TO brabeniaagent;
SQL
done
psql_admin -d eau_timecard -c "SET ROLE sa; GRANT SELECT, INSERT, UPDATE, DELETE ON ALL TABLES IN SCHEMA dbo TO eau_user; GRANT USAGE, SELECT ON ALL SEQUENCES IN SCHEMA dbo TO eau_user;"

if [ "${TIMECARD_DEMO:-0}" = "1" ]; then
    run_as_sa timecard -f "$here/seed.sql"
fi
echo "timecard, eau_timecard and timecoll are ready on port $PGPORT"
