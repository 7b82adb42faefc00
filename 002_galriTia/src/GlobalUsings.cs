global using solsaFen;
