#!/usr/bin/env bash
# Starts MariaDB on 127.0.0.1, the stand-in for the lab information system's SQL Server, with
# the database dbo and the user lis (password lis) that LISHelper's example and tests use.
set -eu
# SQL Server's names ignore case, so the stand-in's table names do too.
if [ ! -f /etc/mysql/mariadb.conf.d/60-lis.cnf ]; then
  printf '[mysqld]\nbind-address = 127.0.0.1\nlower_case_table_names = 1\n' > /etc/mysql/mariadb.conf.d/60-lis.cnf
  service mariadb stop > /dev/null 2>&1 || true
fi
if ! mysqladmin ping > /dev/null 2>&1; then service mariadb start > /dev/null; fi
mysql -e "CREATE DATABASE IF NOT EXISTS dbo; CREATE USER IF NOT EXISTS 'lis'@'localhost' IDENTIFIED BY 'lis'; GRANT ALL ON dbo.* TO 'lis'@'localhost'; CREATE USER IF NOT EXISTS 'lis'@'127.0.0.1' IDENTIFIED BY 'lis'; GRANT ALL ON dbo.* TO 'lis'@'127.0.0.1';"
