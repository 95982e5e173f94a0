-- Esquema de la base de datos de FiwareProyecto (SQLite): run.sh crea App_Data/Fiware.db con él.
CREATE TABLE Roles (idRol INTEGER PRIMARY KEY, nombre TEXT);
CREATE TABLE Usuario (idUsuario INTEGER PRIMARY KEY AUTOINCREMENT, email TEXT, nombre TEXT, apellidos TEXT, telefono TEXT,
  password TEXT, fechaAlta DATETIME NOT NULL, fechaBaja DATETIME, fechaBorrado DATETIME, activo BIT NOT NULL);
CREATE TABLE Reserva (idReserva INTEGER PRIMARY KEY AUTOINCREMENT, idPlaza INTEGER NOT NULL, fechaEntrada DATETIME NOT NULL,
  fechaSalida DATETIME NOT NULL, activo BIT NOT NULL);
CREATE TABLE UsuarioRoles (idUsuario INTEGER NOT NULL, idRol INTEGER NOT NULL, PRIMARY KEY (idUsuario, idRol));
CREATE TABLE ReservaUsuario (idReserva INTEGER NOT NULL, idUsuario INTEGER NOT NULL, PRIMARY KEY (idReserva, idUsuario));
INSERT INTO Roles VALUES (1, 'Administrador'), (2, 'Usuario');
