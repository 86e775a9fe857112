#!/usr/bin/env bash
# 測試: setup、建置、全新的資料庫、在背景啟動網站、執行測試，最後停止所啟動的網站。測試失敗時以非零結束。
# 從儲存庫根目錄執行: bash scripts/test.sh
set -e
bash scripts/setup.sh
mysql -e 'DROP DATABASE IF EXISTS beltenia'
setsid bash scripts/start.sh > "${TMPDIR:-/tmp}/beltenia-site.log" 2>&1 &
site=$!
trap 'kill -- -$site 2>/dev/null' EXIT
for i in $(seq 180); do
    curl -sf -o /dev/null http://127.0.0.1:8080/api/CreateMasterPage.ashx && break
    kill -0 $site 2>/dev/null || { cat "${TMPDIR:-/tmp}/beltenia-site.log"; exit 1; }
    sleep 1
done
dotnet test tests/BELTENIA.Tests
