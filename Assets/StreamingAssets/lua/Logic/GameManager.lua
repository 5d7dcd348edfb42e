-- GameManager模块：C#按名字调用的函数
GameManager = {}

local gm    -- C#的GameManager

-- 要加载的面板
function GameManager.LuaScriptPanel()
    return 'Main', 'Share'
end

function GameManager.OnInitOK(go)
    gm = go:GetComponent('GameManager')
    local data = gm:GetLuaSaveData()
    gm:OnLuaDataCheck(data ~= nil and data ~= '', 13)
end

-- 每个每桢函数被调用的次数
frames = { GameManager = 0, Update = 0, LateUpdate = 0, FixedUpdate = 0 }

function GameManager.Update()
    frames.GameManager = frames.GameManager + 1
end

function Update()
    frames.Update = frames.Update + 1
end

function LateUpdate()
    frames.LateUpdate = frames.LateUpdate + 1
end

function FixedUpdate()
    frames.FixedUpdate = frames.FixedUpdate + 1
end

function GameManager.OnDestroy()
    print('GameManager.OnDestroy')
end

function GameManager.IAPSuccess(receipt)
    print('IAPSuccess: ' .. receipt)
end

function GameManager.IAPFailed()
    print('IAPFailed')
end

-- 不能print：print又是一条日志
function GameManager.OnLogReceived(log, stack, logType)
    GameManager.lastLog = log
end

function GameManager.OnApplicationPause(paused)
    print('OnApplicationPause: ' .. tostring(paused))
end

function GameManager.EnterGame(platformType, account, token, extraInfo)
    print('EnterGame: ' .. platformType .. ' ' .. account)
    gm:Save(account)
    gm:OnLuaStart()
end

function GameManager.ClearUserData()
    print('ClearUserData')
    gm:Save('')
end

function GameManager.OnForceUserLogout(errorInfo)
    print('OnForceUserLogout: ' .. errorInfo)
end

function GameManager.OnShareResult(result)
    print('OnShareResult: ' .. result)
end
