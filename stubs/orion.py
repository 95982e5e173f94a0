#!/usr/bin/env python3
"""Stand-in for the FIWARE Orion Context Broker, which no registry serves here.

Serves the part of the NGSI v2 API that FiwareProyecto calls, on 127.0.0.1:1026 (or the port given):
POST /v2/entities (create; 422 for an id that exists), GET /v2/entities?type=A,B (list),
GET /v2/entities/{id} (404 when missing), POST /v2/entities/{id}/attrs (update or append attributes),
DELETE /v2/entities/{id}; options=keyValues reads and writes attributes as plain values.
The entities live in memory and are lost when it stops.
"""
import json
import sys
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer
from urllib.parse import parse_qs, urlsplit

entidades = {}


def normalizar(valor):
    tipo = {bool: 'Boolean', int: 'Number', float: 'Number', str: 'Text'}.get(type(valor), 'StructuredValue')
    return {'value': valor, 'type': tipo}


def atributos(datos, valores):
    return {k: normalizar(v) if valores else dict(normalizar(v.get('value')), **v) for k, v in datos.items() if k not in ('id', 'type')}


def mostrar(entidad, valores):
    return {k: v['value'] if valores and isinstance(v, dict) else v for k, v in entidad.items()}


class Orion(BaseHTTPRequestHandler):
    protocol_version = 'HTTP/1.1'

    def peticion(self):
        partes = urlsplit(self.path)
        consulta = parse_qs(partes.query)
        valores = 'keyValues' in consulta.get('options', [''])[0].split(',')
        ruta = partes.path.rstrip('/').split('/')[3:] if partes.path.startswith('/v2/entities') else None
        return ruta, consulta, valores

    def cuerpo(self):
        if self.headers.get('Transfer-Encoding', '').lower() == 'chunked':
            datos = b''
            while True:
                largo = int(self.rfile.readline().split(b';')[0], 16)
                if largo == 0:
                    while self.rfile.readline().strip():
                        pass
                    break
                datos += self.rfile.read(largo)
                self.rfile.readline()
        else:
            datos = self.rfile.read(int(self.headers.get('Content-Length', 0)))
        return json.loads(datos or b'{}')

    def responder(self, codigo, datos=None):
        texto = b'' if datos is None else json.dumps(datos).encode()
        self.send_response(codigo)
        if datos is not None:
            self.send_header('Content-Type', 'application/json')
        self.send_header('Content-Length', str(len(texto)))
        self.end_headers()
        self.wfile.write(texto)

    def no_encontrada(self):
        self.responder(404, {'error': 'NotFound', 'description': 'The requested entity has not been found. Check type and id'})

    def do_GET(self):
        ruta, consulta, valores = self.peticion()
        if ruta == []:
            tipos = consulta['type'][0].split(',') if 'type' in consulta else None
            self.responder(200, [mostrar(e, valores) for e in entidades.values() if tipos is None or e['type'] in tipos])
        elif ruta and len(ruta) == 1 and ruta[0] in entidades:
            self.responder(200, mostrar(entidades[ruta[0]], valores))
        else:
            self.no_encontrada()

    def do_POST(self):
        ruta, consulta, valores = self.peticion()
        datos = self.cuerpo()
        if ruta == []:
            id = str(datos['id'])
            if id in entidades:
                return self.responder(422, {'error': 'Unprocessable', 'description': 'Already Exists'})
            entidades[id] = dict(id=id, type=datos.get('type') or 'Thing', **atributos(datos, valores))
            self.responder(201)
        elif ruta and len(ruta) == 2 and ruta[1] == 'attrs' and ruta[0] in entidades:
            entidades[ruta[0]].update(atributos(datos, valores))
            self.responder(204)
        else:
            self.no_encontrada()

    def do_DELETE(self):
        ruta = self.peticion()[0]
        if ruta and len(ruta) == 1 and entidades.pop(ruta[0], None):
            self.responder(204)
        else:
            self.no_encontrada()


if __name__ == '__main__':
    ThreadingHTTPServer(('127.0.0.1', int(sys.argv[1]) if len(sys.argv) > 1 else 1026), Orion).serve_forever()
