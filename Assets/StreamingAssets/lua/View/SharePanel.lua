SharePanel = {}
