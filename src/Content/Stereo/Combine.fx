technique Combine { pass P0 { } }
