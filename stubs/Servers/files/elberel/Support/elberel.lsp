; stand-in support file served by stubs/Servers
(princ)
