/* 渠道SDK原生助手（gangaOnlineUnityHelper）的替身：登录一个本地玩家，结果按名字发给监听的 GameObject */
#include <stdio.h>
#include <time.h>

typedef void (*send_message_func)(const char *objectName, const char *methodName, const char *message);

static char g_listener_object[128];
static char g_listener_method[128];

void setLoginListener(send_message_func context, const char *gameObject, const char *listener)
{
    snprintf(g_listener_object, sizeof(g_listener_object), "%s", gameObject);
    snprintf(g_listener_method, sizeof(g_listener_method), "%s", listener);
}

void login(send_message_func context, const char *customParams)
{
    char result[512];
    snprintf(result, sizeof(result),
        "{\"result\":\"1\",\"userinfo\":{\"channelid\":\"local\",\"channeluserid\":\"localplayer\",\"token\":\"%ld\",\"productcode\":\"local\"}}",
        (long)time(NULL));
    context(g_listener_object, g_listener_method, result);
}

void logout(send_message_func context, const char *customParams)
{
    context(g_listener_object, g_listener_method, "{\"result\":\"0\"}");
}

void setRoleData(send_message_func context, const char *roleId, const char *roleName, const char *roleLevel, const char *zoneId, const char *zoneName)
{
    printf("SDK role data: %s|%s|%s|%s|%s\n", roleId, roleName, roleLevel, zoneId, zoneName);
    fflush(stdout);
}

void setData(send_message_func context, const char *key, const char *value)
{
    printf("SDK data: %s=%s\n", key, value);
    fflush(stdout);
}
