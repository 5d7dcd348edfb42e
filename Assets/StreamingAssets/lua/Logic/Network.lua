-- Network模块
Network = {}

function Network.Unload()
    print('Network.Unload')
end
