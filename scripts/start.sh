#!/usr/bin/env bash
# 啟動網站: setup、建置，再以 nginx + fastcgi-mono-server4 在 http://127.0.0.1:8080/ 提供服務，直到停止 (Ctrl+C)。
# 從儲存庫根目錄執行: bash scripts/start.sh
set -e
bash scripts/setup.sh
dotnet build 003_BELTENIA/003_BELTENIA.csproj -nologo -v q
site=$PWD/003_BELTENIA/src
run=$(mktemp -d)
cat > "$run/nginx.conf" <<CONF
daemon off;
pid $run/nginx.pid;
error_log $run/error.log;
events {}
http {
    access_log off;
    server {
        listen 127.0.0.1:8080;
        root $site;
        location / {
            include /etc/nginx/fastcgi_params;
            fastcgi_param PATH_INFO "";
            fastcgi_param SCRIPT_FILENAME \$document_root\$fastcgi_script_name;
            fastcgi_pass 127.0.0.1:9000;
        }
    }
}
CONF
nginx -p "$run" -c "$run/nginx.conf" &
trap 'kill $! 2>/dev/null' EXIT
echo "網站: http://127.0.0.1:8080/index.aspx"
fastcgi-mono-server4 /applications=/:"$site"/ /socket=tcp:127.0.0.1:9000
