/*
 * Stand-in for the eCAT entitlement library (ecatlevel.dll), loaded by Mono as libecatlevel.so
 * from beside the assemblies. It always answers the lowest enable level, 0: no setting raises it,
 * so components that need a higher level stay unavailable.
 */
long long GetEcatEnableLevel(void)
{
    return 0;
}
