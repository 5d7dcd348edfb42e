#!/usr/bin/env bash
# 启动游戏：资源服务器(8000)上放一份StreamingAssets作为Android/，登录校验替身(8001)作代理
cd "$(dirname "$0")"
server=$(mktemp -d)
cp -r Assets/StreamingAssets "$server/Android"
python3 -m http.server 8000 --bind 127.0.0.1 --directory "$server" >/dev/null 2>&1 &
python3 stubs/check_service.py 8001 >/dev/null 2>&1 &
trap 'kill $(jobs -p); rm -rf "$server"' EXIT
dotnet build -v q -nologo Game.csproj || exit 1   # 还原和编译不走代理
http_proxy=http://127.0.0.1:8001 no_proxy=127.0.0.1,localhost dotnet run --no-build --project Game.csproj
