#!/bin/bash
# Starts PostgreSQL on 127.0.0.1 and loads 005 MpfDbView's databases into it (stand-in of SQL Server, stubs/SqlServerPostgres):
# role mpfdbview, databases mpfconfig (TranLogServer) and mpftranlogdata (BM_Batches, BM_Actions), schema and seed. Idempotent.
set -e
cd "$(dirname "$0")/../.."
service postgresql start >/dev/null
for i in $(seq 30); do pg_isready -q -h 127.0.0.1 && break; sleep 1; done
(cd /tmp && runuser -u postgres -- psql -q -v ON_ERROR_STOP=1) <<'SQL'
SELECT 'CREATE ROLE mpfdbview LOGIN PASSWORD ''mpfdbview''' WHERE NOT EXISTS (SELECT FROM pg_roles WHERE rolname = 'mpfdbview')\gexec
SELECT 'CREATE DATABASE mpfconfig OWNER mpfdbview' WHERE NOT EXISTS (SELECT FROM pg_database WHERE datname = 'mpfconfig')\gexec
SELECT 'CREATE DATABASE mpftranlogdata OWNER mpfdbview' WHERE NOT EXISTS (SELECT FROM pg_database WHERE datname = 'mpftranlogdata')\gexec
SQL
export PGPASSWORD=mpfdbview PGOPTIONS="-c client_min_messages=warning"
psql -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -U mpfdbview -d mpfconfig -f stubs/SqlServerPostgres/config.sql
psql -q -v ON_ERROR_STOP=1 -h 127.0.0.1 -U mpfdbview -d mpftranlogdata -f stubs/SqlServerPostgres/tranlog.sql
