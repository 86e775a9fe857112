#!/usr/bin/env bash
# 安裝網站所需的 Debian 套件，啟動 MariaDB，並在資料庫不存在時建立資料庫、使用者與資料表。
# 從儲存庫根目錄執行: bash scripts/setup.sh (需要 root)
set -e
missing=""
for p in curl mono-complete mono-fastcgi-server4 nginx-light mariadb-server; do
    dpkg -s "$p" >/dev/null 2>&1 || missing="$missing $p"
done
if [ -n "$missing" ]; then
    apt-get update -qq
    DEBIAN_FRONTEND=noninteractive apt-get install -y -qq $missing
fi
if ! mysqladmin ping --silent >/dev/null 2>&1; then
    mkdir -p /run/mysqld && chown mysql:mysql /run/mysqld
    (setsid mysqld_safe >/dev/null 2>&1 &)
    for i in $(seq 60); do mysqladmin ping --silent >/dev/null 2>&1 && break; sleep 1; done
fi
if ! mysql -e 'USE beltenia' 2>/dev/null; then
    mysql -e "CREATE DATABASE beltenia CHARACTER SET utf8mb4;
        CREATE USER IF NOT EXISTS 'beltenia'@'localhost' IDENTIFIED BY 'beltenia';
        GRANT ALL ON beltenia.* TO 'beltenia'@'localhost';"
    mysql --default-character-set=utf8mb4 beltenia < 003_BELTENIA/src/App_Data/beltenia.sql
fi
