#!/usr/bin/env bash
# Starts PostgreSQL and creates the document database edoka_dms afresh: schema, sample data
# and the Word template db/vorlage.docx for every office_vorlage row.
set -euo pipefail
cd "$(dirname "$0")"
# A server ended just before (as before CI) can leave its socket lock behind: drop it and start again.
pg_ctlcluster 15 main start >/dev/null 2>&1 || pg_ctlcluster 15 main status >/dev/null ||
    { rm -f /var/run/postgresql/.s.PGSQL.5432.lock; pg_ctlcluster 15 main start; }
psql_pg() { runuser -u postgres -- psql -v ON_ERROR_STOP=1 -q "$@"; }
psql_pg -c "set client_min_messages = warning" -c "drop database if exists edoka_dms" -c "drop role if exists edoka" \
        -c "create role edoka login password 'edoka'" -c "create database edoka_dms owner edoka"
export PGPASSWORD=edoka
psql -h localhost -U edoka -d edoka_dms -v ON_ERROR_STOP=1 -q -f schema.sql -f beispiel.sql \
     -v vorlage="$(base64 -w0 vorlage.docx)" -f - <<< "update office_vorlage set vorlage = decode(:'vorlage', 'base64');"
